/*
 * Flies a glider-like aircraft by setting its Rigidbody velocity outright each fixed step, using a
 * simple speed-and-pitch model plus thermal lift and wind from BartController. Inputs are read
 * live and passed to persistentMemoryController.recordControls when RecordMode is 1. When
 * RecordMode is 2 they come back from getRecordedControls. Both paths end in the shared Controls
 * vector, so replay runs through the same flight code. GameIsPaused gates motion, recording and
 * playback. Gamepad buttons and the Shift keys switch trails, variometer, thermal visibility and
 * restart.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AircraftController : MonoBehaviour
{
    public MenuPanelController MenuPanelController;
    public VariometerController VariometerController;
    /// <summary>
    /// Device gyroscope; its rotation rates are subtracted from all three raw axes while recording.
    /// </summary>
    Gyroscope m_Gyro;

    public GameObject InstrumentsCanvas;
    public GameObject PlaybackPanel;
    public Button ButtonContinue;
    public Button ButtonPlayback;
    public TrailRenderer TrailR_L;
    public TrailRenderer TrailR_R;
    /// <summary>
    /// Current emitting state of both wing trails, kept so trailOnOff can toggle it.
    /// </summary>
    private bool TrailState;
    public Text VariometerText;
    public Canvas Canvas;

    public GameObject Menu;
    public Slider VariometerSlider;
    public Slider ProgressSlider;
    public Slider SliderSensitivityKeyboardAileron;
    public Slider SliderSensitivityKeyboardElevator;
    public Slider SliderSensitivityGamepadAileron;
    public Slider SliderSensitivityGamepadElevator;
    public Slider SliderSensitivityGamepadRudder;
    public Toggle ToggleInvertGamepadAileron;
    public Toggle ToggleInvertGamepadElevator;
    public Toggle ToggleInvertGamepadRudder;
    public Dropdown DropdownGamepadChannelAileron;
    public Dropdown DropdownGamepadChannelElevator;
    public Dropdown DropdownGamepadChannelRudder;
    public Slider SliderSensitivityMouseX;
    public Slider SliderSensitivityMouseY;
    public Slider SliderSensitivityGyroAileron;
    public Slider SliderSensitivityGyroElevator;
    public Slider SliderSensitivityGyroRudder;
    public Slider SliderAileronTest;
    public Slider SliderElevatorTest;
    public Slider SliderRudderTest;
	/// <summary>
	/// While true, FixedUpdate holds the velocity at zero and records or replays nothing;
	/// BalloonController also reads it. Start sets it.
	/// </summary>
	public bool GameIsPaused;
	Rigidbody rigidBody;
    public float Pitch;
    public float Roll;
    /// <summary>
    /// Target roll angle in degrees; Roll follows it with a lag.
    /// </summary>
    private float RollSoll;
    public float Yaw;
    Vector3 GroundSpeed3;
    public float VerticalSpeed;
	/// <summary>
	/// Aileron accumulates while recording, whereas Elevator is replaced each step.
	/// </summary>
	float Aileron, Elevator;
	public float Rudder;
	Vector3 Controls; // Elevator, Rudder, Aileron

    /// <summary>
    /// Forward speed along transform.forward, capped at 30. The value 10 is the start and reset
    /// speed, and the speed at which the pitch model adds no correction.
    /// </summary>
    public float AirSpeed = 10;
    /// <summary>
    /// Degrees of yaw per step at the bank angle that turns fastest.
    /// </summary>
    float AileronSensitivity = 2.5f;
    float ElevatorSensitivity = 1.0f;
    public float ValDebug1;
    public float ValDebug2;
    public float ValDebug3;
    public string StringDebug1;
    public Vector3 DebugVector1;
    public Vector3 DebugVector2;
    public Text DebugText;
    public persistentMemoryController persistentMemoryController;
    public BartController BartController;
    /// <summary>
    /// Captured in Start for resetAircraft.
    /// </summary>
    Vector3 InitialPosition;
    Vector3 InitialRotation;
    Vector3 InitialVelocity;

	/// <summary>
	/// Mouse steering is a drag; these hold the press point that later offsets are measured from.
	/// </summary>
	bool MouseWasClicked;
	float MouseOldX, MouseOldY;
    /// <summary>
    /// True while any listed gamepad button is held, so gated actions fire once per press instead
    /// of on every fixed step.
    /// </summary>
    bool joyButtonPressed = false;
    void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
        rigidBody.velocity = new Vector3(0, 0, 10);
        AirSpeed = 10;
        GameIsPaused = true;
        Menu.SetActive(true);

        // Taken after the starting velocity is set, so a reset restores a speed of 10 along z.
        InitialPosition = transform.position;
        InitialRotation = transform.eulerAngles;
        InitialVelocity = rigidBody.velocity;
		persistentMemoryController.initRecorder(1);
        // InitializeThermals creates the disk and bird objects that setNewThermals then places, so
        // it must run first. Passing false lays out only the first thermal.
        BartController.InitializeThermals();
        BartController.setNewThermals(false);

        BartController.Visible = true;
        BartController.setVisible(BartController.Visible);

        m_Gyro = Input.gyro;
        m_Gyro.enabled = true;
	}
    /// <summary>
    /// Returns the aircraft to the start point, level, with the starting velocity and speed. It
    /// clears attitude and accumulated aileron and turns the trails off, but does not unpause.
    /// </summary>
    public void resetAircraft()
    {
        transform.position = InitialPosition;
        transform.rotation = Quaternion.Euler(0, 0, 0);
        rigidBody.velocity = InitialVelocity;
        Roll = 0;
        Pitch = 0;
        Yaw = 0;
        Aileron = 0;
        AirSpeed = 10;
        trailOnOff(0);
    }
    /// <summary>
    /// 0 turns both trails off, 1 turns them on, and any other value toggles them. The trails are
    /// cleared on every call, so already drawn segments vanish too.
    /// </summary>
    private void trailOnOff(int OnOff)
    {
        switch (OnOff)
        {
            case 0:
                TrailState = false;
                break;
            case 1:
                TrailState = true;
                break;
            default:
                TrailState = !TrailState;
                break;
        }
        TrailR_L.Clear();
        TrailR_R.Clear();
        TrailR_L.emitting = TrailState;
        TrailR_R.emitting = TrailState;
    }
    /// <summary>
    /// Pauses and swaps the instrument and playback panels for the menu. Callers set ButtonContinue
    /// themselves.
    /// </summary>
    public void escapePressed()
    {
        GameIsPaused = true;
        Menu.SetActive(true);
        InstrumentsCanvas.SetActive(false);
        PlaybackPanel.SetActive(false);

    }
    void FixedUpdate()
    {
        float Lift, LiftRight, LiftLeft;
        Vector3 Aeroforce;
        Vector3 AeroForcePointRight;
        Vector3 AeroForcePointLeft;
        float Sink;
        float AileronRaw = 0;
        float ElevatorRaw = 0;
        float RudderRaw = 0;


        // Live input: keyboard, gamepad and gyro contributions are summed into raw axes, each
        // scaled by its slider. A mouse drag then replaces aileron and elevator.
        if (persistentMemoryController.RecordMode == 1)
        {

            float GamepadAileronInvert=1;
            float GamepadElevatorInvert=1;
            float GamepadRudderInvert=1;
            if (ToggleInvertGamepadAileron.isOn)
            {
                GamepadAileronInvert = -1;
            }
            if (ToggleInvertGamepadElevator.isOn)
            {
                GamepadElevatorInvert = -1;
            }
            if (ToggleInvertGamepadRudder.isOn)
            {
                GamepadRudderInvert = -1;
            }
            // Dropdown index 0 selects the axis named Joy1, index 1 selects Joy2, and so on; those
            // axis names must exist in the input settings.
            int GamepadChannelAileron = DropdownGamepadChannelAileron.value + 1;
            int GamepadChannelElevator = DropdownGamepadChannelElevator.value + 1;
            int GamepadChannelRudder = DropdownGamepadChannelRudder.value + 1;
            String GamepadChannelTxtAil = "Joy" + GamepadChannelAileron.ToString();
            String GamepadChannelTxtEle = "Joy" + GamepadChannelElevator.ToString();
            String GamepadChannelTxtRud = "Joy" + GamepadChannelRudder.ToString();
            DebugText.text = "Aufnahme";
            AileronRaw = SliderSensitivityKeyboardAileron.value * Input.GetAxis("Horizontal");
            ElevatorRaw = SliderSensitivityKeyboardElevator.value * Input.GetAxis("Vertical");
            AileronRaw += SliderSensitivityGamepadAileron.value * Input.GetAxis(GamepadChannelTxtAil) * GamepadAileronInvert;
            ElevatorRaw -= SliderSensitivityGamepadElevator.value * Input.GetAxis(GamepadChannelTxtEle) * GamepadElevatorInvert;
            RudderRaw += SliderSensitivityGamepadRudder.value * Input.GetAxis(GamepadChannelTxtRud) * GamepadRudderInvert;
            AileronRaw -= m_Gyro.rotationRate.z * 2.0f * SliderSensitivityGyroAileron.value;
            ElevatorRaw -= m_Gyro.rotationRate.x * 2.0f * SliderSensitivityGyroElevator.value;
            RudderRaw -= m_Gyro.rotationRate.y * 2.0f * SliderSensitivityGyroRudder.value;
            
            if (Input.GetMouseButton(0))
            {
                // On the first step with the button down, only the press point is stored. Later
                // steps set the raw axes from the offset; for example, 150 pixels right at slider
                // 1 gives 150 × 1 / 300 = 0.5 aileron.
                if (MouseWasClicked == false)
				{
					MouseOldX = Input.mousePosition.x;
					MouseOldY = Input.mousePosition.y;
					MouseWasClicked = true;
                }
				else
				{
                    AileronRaw = (Input.mousePosition.x - MouseOldX) * SliderSensitivityMouseX.value / 300;
                    ElevatorRaw = (Input.mousePosition.y - MouseOldY) * SliderSensitivityMouseY.value / 500;
                }
            }
            else if (MouseWasClicked == true)
            {
                // On release the raw axes are zeroed for that one step.
                MouseWasClicked = false;
                AileronRaw = 0;
                ElevatorRaw = 0;
            }
            // Aileron is added up step by step, so a steady raw 0.1 over 10 steps gives 1.0 and a
            // target roll of −0.4 degrees. Elevator and Rudder take only this step's value.
            Aileron += AileronRaw;
            Elevator = ElevatorRaw;
            Rudder = RudderRaw;

            // Y re-centres aileron and elevator once per press.
            if (Input.GetButton("JoyButtonY")&&(joyButtonPressed==false))
			{
                Aileron = 0;
                Elevator = 0;
			}

            Controls = new Vector3(Elevator, Rudder, Aileron);
            // Only unpaused steps are recorded.
            if(GameIsPaused==false)
              persistentMemoryController.recordControls(Controls);
        }
        // Replay: while unpaused, each step takes the next stored control vector and shows the
        // progress on ProgressSlider. At 100 the flight pauses with Continue disabled.
        if(persistentMemoryController.RecordMode == 2)
		{
            if (GameIsPaused == false)
            {
                DebugText.text = "Wiedergabe";
                Controls = persistentMemoryController.getRecordedControls();
                int playbackProgress = persistentMemoryController.getPlaybackProgress();
                ProgressSlider.value = playbackProgress;
                if (playbackProgress >= 100)
                {
                    escapePressed();
                    ButtonContinue.interactable = false;
                }

            }
        }
        // Both paths read the axes back out of Controls, so live and replayed flights use the same
        // values. In any other mode Controls keeps its last value.
        SliderAileronTest.value = AileronRaw;
        SliderElevatorTest.value = Controls.x;
        SliderRudderTest.value = Controls.y;
        Aileron = Controls.z;
        Elevator = Controls.x;
        Rudder = Controls.y;
        if (GameIsPaused == true)
            { rigidBody.velocity = new Vector3(0, 0, 0); }
		else
		{
            // Target roll is −0.4 degrees per aileron unit, wrapped into −180 to 180.
            RollSoll = Aileron * -0.4f;
            if (RollSoll > 180) { RollSoll -= 360; }
            if (RollSoll < -180) { RollSoll += 360; }
            // In Unity a positive Euler x tilts the nose down. Speed above 10 raises the nose,
            // while the cosine term lowers it most in level flight, so pitch and speed trade
            // against each other.
            Pitch += Elevator * ElevatorSensitivity;
            Pitch -= (AirSpeed - 10) * 0.05f;
            Pitch += (Mathf.Cos(Pitch * Mathf.Deg2Rad)) * 0.05f;
            // Drag grows with the square of speed; at 10 it takes 0.01 per step. sin(pitch) × 0.2
            // makes that up when the nose is about 2.9 degrees down.
            AirSpeed -= AirSpeed * AirSpeed * 0.0001f;
            AirSpeed += Mathf.Sin(Pitch * Mathf.Deg2Rad) * 0.2f ;
            if (AirSpeed > 30) { AirSpeed = 30; }

            // Lift is sampled half a unit out along each wing. Each unit of difference between the
            // two adds 3 degrees of target roll, and Roll then closes 8% of the remaining gap each
            // step.
            AeroForcePointRight = transform.position + 0.5f * transform.right;
            AeroForcePointLeft = transform.position - 0.5f * transform.right;
            LiftRight = BartController.getLift(AeroForcePointRight);
            LiftLeft = BartController.getLift(AeroForcePointLeft);
            RollSoll += 3 * (LiftRight - LiftLeft);
            Roll += (RollSoll - Roll) * 0.08f;

            Lift = BartController.getLift(transform.position);
            // Sink grows with bank: 0.1 when level and about 0.5 at 30 degrees (0.1 + 3 × (1 − cos
            // 30°)), plus 0.5 per unit of rudder.
            Sink = 0.1f + 3f * (1.0f - Mathf.Cos(Roll * Mathf.Deg2Rad));
            Sink += 0.5f * Mathf.Abs(Rudder);

            Aeroforce = new Vector3(0, Lift - Sink, 0);
            Yaw += Rudder;
            // Bank turns the aircraft; sin(2 × Roll) peaks at 45 degrees, giving 2.5 degrees of
            // yaw per step.
            Yaw -= AileronSensitivity * Mathf.Sin(2 * Roll * Mathf.Deg2Rad);
            transform.rotation = Quaternion.Euler(Pitch, Yaw, Roll);
            // Velocity is assigned rather than built from forces: forward speed, plus net lift
            // minus sink, plus wind.
            GroundSpeed3 = transform.forward * AirSpeed + Aeroforce + BartController.getWind(transform.position, true);
            rigidBody.velocity = GroundSpeed3;
            VerticalSpeed = GroundSpeed3.y;
            VariometerText.text = VerticalSpeed.ToString("0.0");
            VariometerSlider.value = VerticalSpeed;
            VariometerController.SetVarioPitch(VerticalSpeed);
            // Reaching the ground pauses the flight, disables Continue and resets the aircraft.
            if (transform.position.y <= 0)
            {
                escapePressed();
                ButtonContinue.interactable = false;
                resetAircraft();
            }
            BartController.moveBirds();
        }

        // Keyboard controls
        if (Input.GetButton("JoyButton8"))
		{
            // JoyButton8 is not gated by joyButtonPressed, so it repeats while held.
            ButtonContinue.interactable = true;
            escapePressed();
        }
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            trailOnOff(1);
        }
        if (Input.GetKeyDown(KeyCode.RightShift))
        {
            trailOnOff(0);
        }
        // JoyButton4 turns the variometer on and JoyButton5 turns it off.
        if (Input.GetButton("JoyButton4") && (joyButtonPressed == false))
        {
            VariometerController.VarioOnOff(true, true);
        }

        if (Input.GetButton("JoyButton5") && (joyButtonPressed == false))
        {
            VariometerController.VarioOnOff(false, true);
        }
        if (Input.GetButton("JoyButtonX") && (joyButtonPressed == false))
		{
            // X hides the thermal disks and B shows them; birds stay as setVisible sets them.
            BartController.Visible = false;
            BartController.setVisible(BartController.Visible);
        }
        if (Input.GetButton("JoyButtonB") && (joyButtonPressed == false))
        {
            BartController.Visible = true;
            BartController.setVisible(BartController.Visible);
        }
        if (Input.GetButton("JoyButton9") && (joyButtonPressed == false))
        {
            MenuPanelController.RestartClicked();
        }


        // A held button acts once. The flag clears only once every listed button is released.
        if ((Input.GetButton("JoyButtonA") == false) && (Input.GetButton("JoyButtonB") == false) && (Input.GetButton("JoyButtonX") == false) && (Input.GetButton("JoyButtonY") == false) && (Input.GetButton("JoyButton4") == false) && (Input.GetButton("JoyButton5") == false) && (Input.GetButton("JoyButton8") == false) && (Input.GetButton("JoyButton9") == false))
            { joyButtonPressed = false; }
        else
            { joyButtonPressed = true; }
	}
}
