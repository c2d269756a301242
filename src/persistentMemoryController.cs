using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the controls of each physics step of a flight: RecordMode 1 records them, RecordMode 2
/// hands them back in the same order for playback.
/// </summary>
public class persistentMemoryController : MonoBehaviour
{
    public int RecordMode;
    List<Vector3> RecordedControls = new List<Vector3>();
    int PlaybackStep;

    public void initRecorder(int Mode)
    {
        RecordMode = Mode;
        PlaybackStep = 0;
        if (Mode == 1)
        {
            RecordedControls = new List<Vector3>();
        }
    }
    public void recordControls(Vector3 Controls)
    {
        RecordedControls.Add(Controls);
    }
    public Vector3 getRecordedControls()
    {
        PlaybackStep++;
        // Past the end the controls are neutral, and getPlaybackProgress gives 100.
        if (PlaybackStep > RecordedControls.Count)
        {
            return new Vector3(0, 0, 0);
        }
        return RecordedControls[PlaybackStep - 1];
    }
    /// <summary>
    /// How far playback has got, in percent: 100 on the step after the last recorded one, so every
    /// recorded step is flown, and at once for an empty recording.
    /// </summary>
    public int getPlaybackProgress()
    {
        return 100 * PlaybackStep / (RecordedControls.Count + 1);
    }
}
