using UnityEngine;

/// <summary>
/// The variometer's tone. Its pitch rises an octave for every 5 m/s of climb and falls an octave
/// for every 5 m/s of sink.
/// </summary>
public class VariometerController : MonoBehaviour
{
    public AudioSource AudioSource;
    public bool VarioIsOn = true;

    public void SetVarioPitch(float VerticalSpeed)
    {
        AudioSource.pitch = Mathf.Pow(2f, VerticalSpeed / 5f);
        AudioSource.mute = !VarioIsOn;
    }
    /// <summary>
    /// ApplyNow switches the tone at once; otherwise the change is heard from the next pitch update.
    /// </summary>
    public void VarioOnOff(bool OnOff, bool ApplyNow)
    {
        VarioIsOn = OnOff;
        if (ApplyNow)
        {
            AudioSource.mute = !VarioIsOn;
        }
    }
}
