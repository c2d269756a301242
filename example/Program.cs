// The engine's part for the glider scripts: builds the scene's objects, wires them as the scene
// would, and runs the loop from typed commands (README lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds every object of the glider scene, passes typed commands to the static Input and runs each
/// step in a fixed order: Start for newcomers, FixedUpdate, the physics move, then Update.
/// </summary>
public class Scene
{
    public GameObject Glider = new GameObject();
    public AircraftController AircraftController;
    public BartController BartController;
    public BalloonController BalloonController;
    public CameraController CameraController;
    public FlagController FlagController;
    public VariometerController VariometerController;
    public persistentMemoryController persistentMemoryController;
    public MenuPanelController MenuPanelController;
    public Text BuildDateText;
    public int Steps;
    /// <summary>
    /// Behaviours whose Start has run. HashSet.Add gives false for one already in it, and that
    /// keeps Start to one call each.
    /// </summary>
    HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

    public Scene()
    {
        // Input is static, so without this a new scene would keep the buttons, axes and mouse
        // state that the last one left held.
        Input.ReleaseAll();
        // A new scene replaces the last one's behaviours.
        MonoBehaviour.All.Clear();
        // The glider heads +z, in line to fly into thermal 0: its centre is 100 ahead, 60 across
        // and 120 high.
        Glider.transform.position = new Vector3(0, 60, 0);
        Glider.AddComponent<Rigidbody>();
        AircraftController = Glider.AddComponent<AircraftController>();
        AircraftController.TrailR_L = Glider.AddComponent<TrailRenderer>();
        AircraftController.TrailR_R = Glider.AddComponent<TrailRenderer>();
        GameObject thermal = new GameObject();
        thermal.transform.position = new Vector3(0, 100, 100);
        thermal.transform.localScale = new Vector3(60, 120, 60);
        BartController = thermal.AddComponent<BartController>();
        // Every other object and UI element of the two scripts is a fresh one.
        foreach (Component script in new Component[] { AircraftController, BartController })
        {
            // GetFields with no flags gives only public fields, so the scripts' private fields are
            // left as the scripts set them.
            foreach (FieldInfo field in script.GetType().GetFields())
            {
                // This fills only fields whose type comes from the engine's assembly and that are
                // still null. The two trails set above are kept.
                if (field.FieldType.Assembly == typeof(GameObject).Assembly && field.GetValue(script) == null)
                {
                    // A GameObject field gets a bare object. A component field gets that component
                    // on an object of its own, so hiding one element never hides another. The Menu
                    // object made here is where the handler is added further down.
                    field.SetValue(script, field.FieldType == typeof(GameObject) ? new GameObject() : new GameObject().AddComponent(field.FieldType));
                }
                // This runs after the fill, so the slider exists. The test
                // KeyboardGamepadMouseAndGyroSteer reads 0.5 of Horizontal as 0.5 of aileron with
                // this value, and reads a doubled, inverted result after it sets the value to 2.
                if (field.Name.StartsWith("SliderSensitivity"))
                {
                    ((Slider)field.GetValue(script)).value = 1;
                }
            }
        }
        // Both start hidden. MenuPanelController.resume shows the instruments, and it shows the
        // playback panel only in RecordMode 2.
        AircraftController.InstrumentsCanvas.SetActive(false);
        AircraftController.PlaybackPanel.SetActive(false);
        AircraftController.DropdownGamepadChannelElevator.value = 1;
        AircraftController.DropdownGamepadChannelRudder.value = 2;
        // Five thermals of six disks each: the tests expect 6 shown disks in thermal 0 and 30
        // shown in all.
        BartController.NumThermalsSlider.value = 5;
        BartController.NumStepsSlider.value = 6;
        BartController.WindMaxSlider.value = 2;

        // The scripts' references to each other, set by hand because nothing else links them.
        AircraftController.BartController = BartController;
        AircraftController.persistentMemoryController = persistentMemoryController = new GameObject().AddComponent<persistentMemoryController>();
        AircraftController.VariometerController = VariometerController = new GameObject().AddComponent<VariometerController>();
        VariometerController.AudioSource = VariometerController.gameObject.AddComponent<AudioSource>();
        // The handler sits on the Menu object, so hiding the menu also makes Call pass over it.
        // Clicks still reach it, because Command invokes its methods directly.
        AircraftController.MenuPanelController = MenuPanelController = AircraftController.Menu.AddComponent<MenuPanelController>();
        MenuPanelController.AircraftController = AircraftController;

        BalloonController = new GameObject().AddComponent<BalloonController>();
        BalloonController.balloonMaterial = new Material();
        BalloonController.BartController = BartController;
        BalloonController.AircraftController = AircraftController;
        CameraController = new GameObject().AddComponent<CameraController>();
        // The camera starts 60 behind the glider's start at (0, 60, 0) and 20 below it.
        CameraController.transform.position = new Vector3(0, 40, -60);
        CameraController.objectToFollow = Glider;
        FlagController = new GameObject().AddComponent<FlagController>();
        FlagController.BartController = BartController;
        BuildDateController buildDate = new GameObject().AddComponent<BuildDateController>();
        buildDate.BuildDateAutomatic = buildDate.gameObject.AddComponent<BuildDateAutomatic>();
        buildDate.buildDateText = BuildDateText = new GameObject().AddComponent<Text>();
    }

    // The engine calls these private methods by name, on every enabled behaviour of an active object,
    // clones included. Start runs once for each, on the first call that finds it there.
    void Call(string method)
    {
        // ToArray takes a snapshot, because a behaviour may clone objects during the loop and
        // Attach adds the clones to All. Clones made in this round are first reached by the next
        // call.
        foreach (MonoBehaviour behaviour in MonoBehaviour.All.ToArray())
        {
            // For Start, the Add both tests and marks. It comes last, so a disabled or inactive
            // behaviour is not marked and gets Start on the first call that finds it enabled and
            // active.
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && (method != "Start" || started.Add(behaviour)))
            {
                // The method is looked up by name on the runtime type, whether private or public,
                // and is invoked with no arguments. A behaviour without such a method is skipped
                // by the ?.
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(behaviour, null);
            }
        }
    }

    public void Start()
    {
        Call("Start");
    }

    public void Step()
    {
        // Start comes first, so objects cloned or enabled since the last step get Start before
        // their first FixedUpdate.
        Call("Start");
        Call("FixedUpdate");
        // Each active body moves by velocity × 0.02 after FixedUpdate has set the velocities, so
        // Update sees the new positions.
        Physics.Step(Time.deltaTime);
        Call("Update");
        // A key press lasts one step. Buttons and axes stay held until a command changes them.
        Input.KeysDown.Clear();
        // Paused steps count too. State gives time as Steps × 0.02, so "step 50" adds 1.00.
        Steps++;
    }

    /// <summary>
    /// Carries out one command line and gives the state line after "step", otherwise null. A line
    /// it cannot read is named on standard error.
    /// </summary>
    public string Command(string line)
    {
        // Runs of spaces and leading spaces are dropped, but a tab stays inside a word.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return null;
        }
        // A missing word raises IndexOutOfRangeException, a bad number FormatException, and an
        // unknown key or field name ArgumentException. Each of these ends at the error line below,
        // as does an unknown command word.
        try
        {
            switch (words[0])
            {
                case "axis":
                    // An axis keeps its value until it is set again, so the tests release one with
                    // "axis Horizontal 0".
                    Input.Axes[words[1]] = Number(words[2]);
                    return null;
                case "button":
                    if (Flag(words[2]))
                        Input.Buttons.Add(words[1]);
                    else
                        Input.Buttons.Remove(words[1]);
                    return null;
                case "key":
                    // Enum.Parse is case-sensitive here, so "key leftshift" is reported as
                    // unreadable.
                    Input.KeysDown.Add(Enum.Parse<KeyCode>(words[1]));
                    return null;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                    // Only the left button, index 0, is set. A drag is two mouse commands with 1,
                    // with steps between them.
                    Input.MouseButtons[0] = Flag(words[3]);
                    return null;
                case "gyro":
                    Input.gyro.rotationRate = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                    return null;
                case "set":
                    Set(words[1], words[2]);
                    return null;
                case "click":
                    // "click Restart" calls RestartClicked. GetMethod(string) finds public methods
                    // only, so the private resume cannot be clicked.
                    MethodInfo handler = typeof(MenuPanelController).GetMethod(words[1] + "Clicked") ?? throw new ArgumentException(words[1]);
                    // Only Continue and Playback have buttons that can refuse a click. Restart
                    // always runs.
                    Button button = words[1] == "Continue" ? AircraftController.ButtonContinue : words[1] == "Playback" ? AircraftController.ButtonPlayback : null;
                    // A button that is not interactable ignores the click.
                    if (button == null || button.interactable)
                    {
                        handler.Invoke(MenuPanelController, null);
                    }
                    return null;
                case "step":
                    // A count of 0 or less steps nothing but still returns the state line.
                    for (int i = int.Parse(words[1]); i > 0; i--)
                    {
                        Step();
                    }
                    return State();
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
        }
        Console.Error.WriteLine("cannot read: " + line);
        return null;
    }

    void Set(string name, string value)
    {
        // The aircraft's public fields are searched first, then the thermal script's. A field that
        // is missing or null on both gives null, which falls to the ArgumentException below.
        object element = typeof(AircraftController).GetField(name)?.GetValue(AircraftController) ?? typeof(BartController).GetField(name)?.GetValue(BartController);
        switch (element)
        {
            case Slider slider:
                slider.value = Number(value);
                break;
            case Toggle toggle:
                toggle.isOn = Flag(value);
                break;
            case Dropdown dropdown:
                // int.Parse uses the current culture and rejects a value such as "1.0".
                dropdown.value = int.Parse(value);
                break;
            default:
                throw new ArgumentException(name);
        }
        // As the wind sliders' change events do in the scene.
        if (name == "WindMinSlider")
            BartController.WindMinSliderChanged();
        // The change events run after the value is stored. In WindDriftsTheGlider..., a minimum of
        // 1.5 against a maximum of 1 is pulled down to 1. A later minimum of 1.5 raises the
        // maximum to 1.5.
        if (name == "WindMaxSlider")
            BartController.WindMaxSliderChanged();
    }

    /// <summary>
    /// The decimal point is always '.', whatever the machine's locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
    /// <summary>
    /// Only 1 or 0 is accepted. "true" or "2" raises FormatException, which Command reports.
    /// </summary>
    static bool Flag(string word) => word == "1" ? true : word == "0" ? false : throw new FormatException(word);
    /// <summary>
    /// One decimal per axis: (1.26, 60, -3) shows as 1.3,60.0,-3.0.
    /// </summary>
    static string Show(Vector3 v) => FormattableString.Invariant($"{v.x:0.0},{v.y:0.0},{v.z:0.0}");

    // The engine's renderer sees every balloon, as this does.
    public GameObject[] Balloons => (GameObject[])typeof(BalloonController).GetField("balloons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(BalloonController);

    /// <summary>
    /// What the screen shows, as name=value.
    /// </summary>
    public string State()
    {
        AircraftController a = AircraftController;
        // Counts shown disks in every thermal, active or not.
        int disks = 0;
        foreach (BartController.BartType thermal in BartController.Thermals)
        {
            foreach (GameObject disk in thermal.DiskContainer.DiskObjects)
            {
                disks += disk.activeInHierarchy ? 1 : 0;
            }
        }
        int balloons = 0;
        // Starts at 0, so the line reads highest=0.0 when no balloon is shown.
        float highest = 0;
        // Balloons reads BalloonController's private "balloons" array by reflection, including
        // balloons that are not yet active.
        foreach (GameObject balloon in Balloons)
        {
            if (balloon.activeInHierarchy)
            {
                balloons++;
                highest = Math.Max(highest, balloon.transform.position.y);
            }
        }
        // Every part is formatted with the invariant culture. Each part ends in a space, so the
        // parts join into one line of space-separated name=value pairs.
        return FormattableString.Invariant($"time={Steps * Time.deltaTime:0.00} paused={a.GameIsPaused} menu={a.Menu.activeInHierarchy} instruments={a.InstrumentsCanvas.activeInHierarchy} playbackPanel={a.PlaybackPanel.activeInHierarchy} continue={a.ButtonContinue.interactable} ")
            + FormattableString.Invariant($"mode={persistentMemoryController.RecordMode} debug={a.DebugText.text} position={Show(Glider.transform.position)} airspeed={a.AirSpeed:0.0} pitch={a.Pitch:0.0} roll={a.Roll:0.0} yaw={a.Yaw:0.0} ")
            + FormattableString.Invariant($"vario={a.VariometerText.text} tone={VariometerController.AudioSource.pitch:0.00} toneOn={!VariometerController.AudioSource.mute} progress={a.ProgressSlider.value} ")
            + FormattableString.Invariant($"aileronTest={a.SliderAileronTest.value:0.00} elevatorTest={a.SliderElevatorTest.value:0.00} rudderTest={a.SliderRudderTest.value:0.00} trails={a.TrailR_L.emitting} disks={disks} ")
            + FormattableString.Invariant($"wind={BartController.WindSpeed:0.0} windDirection={BartController.WindDirection:0} flag={FlagController.transform.eulerAngles.y:0} camera={Show(CameraController.transform.eulerAngles)} ")
            + FormattableString.Invariant($"bird={Show(BartController.Thermals[0].Bird.transform.position)} balloons={balloons} highest={highest:0.0}");
    }
}

public static class Program
{
    public static void Main()
    {
        // Start runs before any command is read, unlike the tests' Started helper, which runs its
        // set-up lines first.
        Scene scene = new Scene();
        scene.Start();
        Console.WriteLine("build date=" + scene.BuildDateText.text);
        string line;
        // Runs until standard input ends.
        while ((line = Console.ReadLine()) != null)
        {
            string state = scene.Command(line);
            // Only "step" gives a line to print.
            if (state != null)
            {
                Console.WriteLine(state);
            }
        }
    }
}
