using UnityEngine;

/// <summary>
/// Handlers of the menu panel's buttons. Each closes the menu and runs the game.
/// </summary>
public class MenuPanelController : MonoBehaviour
{
    public AircraftController AircraftController;

    public void RestartClicked()
    {
        AircraftController.BartController.setNewThermals(true);
        AircraftController.BartController.setVisible();
        AircraftController.resetAircraft();
        AircraftController.persistentMemoryController.initRecorder(1);
        resume();
    }
    public void ContinueClicked()
    {
        resume();
    }
    public void PlaybackClicked()
    {
        // The thermals stay, so the recorded controls fly the same path again.
        AircraftController.resetAircraft();
        AircraftController.persistentMemoryController.initRecorder(2);
        resume();
    }
    void resume()
    {
        AircraftController.Menu.SetActive(false);
        AircraftController.InstrumentsCanvas.SetActive(true);
        // The playback panel, with its progress, shows while a recording plays.
        AircraftController.PlaybackPanel.SetActive(AircraftController.persistentMemoryController.RecordMode == 2);
        AircraftController.GameIsPaused = false;
    }
}
