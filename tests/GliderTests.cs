/*
 * Checks the glider scripts through the example's Scene, using the same commands a user would
 * type. Each test builds a scene, often through Started, which runs set-up lines before Start. It
 * then alternates Run calls with assertions on the scripts' fields and on the stubs' objects.
 * Input and MonoBehaviour.All are static and shared, so the attribute below turns off parallel
 * runs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static, so one scene runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its own Scene, whose constructor clears the behaviours and input that an
/// earlier test left behind.
/// </summary>
public class GliderTests
{
    // A scene as the example builds it, the given commands carried out before Start.
    static Scene Started(params string[] lines)
    {
        Scene scene = new Scene();
        // These commands run before Start, so Start sees the slider values they set. WindDrifts...
        // relies on this for its wind speed of 1.5.
        Run(scene, lines);
        scene.Start();
        return scene;
    }

    static void Run(Scene scene, params string[] lines)
    {
        foreach (string line in lines)
        {
            scene.Command(line);
        }
    }

    static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    [Fact]
    public void StartIsPausedWithTheMenuOpenAndOnlyThermalZero()
    {
        Scene scene = Started();
        Vector3 start = scene.Glider.transform.position;
        Run(scene, "step 10");
        Assert.True(scene.AircraftController.GameIsPaused);
        Assert.True(scene.AircraftController.Menu.activeInHierarchy);
        // The equality is exact. Physics.Step adds velocity × 0.02 to the glider every step, so a
        // paused glider's velocity must be zero.
        Assert.Equal(start, scene.Glider.transform.position);
        Assert.Equal(new[] { true, false, false }, scene.BartController.Thermals.Take(3).Select(thermal => thermal.Active));
        // The template hides itself; the disks cloned from it stay shown.
        Assert.False(scene.BartController.gameObject.activeInHierarchy);
        // Six is the NumStepsSlider value that Scene sets.
        Assert.Equal(6, scene.BartController.Thermals[0].DiskContainer.DiskObjects.Count(disk => disk.activeInHierarchy));
        // Record mode 1 from the start, so the first flight is recorded.
        Assert.Equal(1, scene.persistentMemoryController.RecordMode);
        Assert.Equal("2020-07-11", scene.BuildDateText.text);
    }

    [Fact]
    public void RestartStartsANewFlightOnceForEachPress()
    {
        Scene scene = Started();
        Vector3 start = scene.Glider.transform.position;
        // The slider change comes before Restart, so Restart picks up 3 thermals. The 100 steps
        // are 2 s of flight, which carry the glider more than 9 from its start.
        Run(scene, "set NumThermalsSlider 3", "click Restart", "step 100");
        Assert.Equal(3, scene.BartController.Thermals.Count(thermal => thermal.Active));
        Assert.False(scene.AircraftController.GameIsPaused);
        Assert.False(scene.AircraftController.Menu.activeInHierarchy);
        Assert.True(scene.AircraftController.InstrumentsCanvas.activeInHierarchy);
        Assert.True(Distance(start, scene.Glider.transform.position) > 9);

        // Holding JoyButton9 acts as a restart. It takes up the new count of 4 and puts the glider
        // back within 0.5 of its start after one step.
        Run(scene, "set NumThermalsSlider 4", "button JoyButton9 1", "step 1");
        Assert.Equal(4, scene.BartController.Thermals.Count(thermal => thermal.Active));
        Assert.True(Distance(start, scene.Glider.transform.position) < 0.5f);
        Run(scene, "step 50");
        Assert.True(Distance(start, scene.Glider.transform.position) > 4);
    }

    [Fact]
    public void KeyboardGamepadMouseAndGyroSteer()
    {
        Scene scene = Started("set WindMaxSlider 0");
        AircraftController aircraft = scene.AircraftController;
        // Continue resumes the scene as it stands, with no new flight.
        Run(scene, "click Continue", "axis Horizontal 0.5", "step 1");
        Assert.Equal(0.5f, aircraft.SliderAileronTest.value);
        // Gamepad elevator has the opposite sign to the keyboard's.
        Run(scene, "axis Horizontal 0", "axis Joy2 0.5", "step 1");
        Assert.Equal(-0.5f, aircraft.SliderElevatorTest.value);
        // Inverting turns the -0.5 into 0.5, and a sensitivity of 2 doubles it to 1.
        Run(scene, "set ToggleInvertGamepadElevator 1", "set SliderSensitivityGamepadElevator 2", "step 1");
        Assert.Equal(1f, aircraft.SliderElevatorTest.value);
        Run(scene, "set DropdownGamepadChannelElevator 3", "axis Joy3 0.25", "step 1");
        // With the elevator dropdown at 3, Joy2's 0.5 no longer reaches the elevator, and Joy3's
        // 0.25 shows on the rudder only.
        Assert.Equal(0f, aircraft.SliderElevatorTest.value);
        Assert.Equal(0.25f, aircraft.SliderRudderTest.value);
        Run(scene, "axis Joy3 0", "gyro 0 0 0.25", "step 1");
        // A gyro rate of 0.25 about z gives an aileron of -0.5.
        Assert.Equal(-0.5f, aircraft.SliderAileronTest.value);
        // A drag of 150 px right and 50 px up from where the button went down.
        Run(scene, "gyro 0 0 0", "mouse 100 100 1", "step 1", "mouse 250 150 1", "step 1");
        // 150 px gives 0.5 of aileron and 50 px gives 0.1 of elevator, which is 300 and 500 px per
        // full deflection.
        Assert.Equal(0.5f, aircraft.SliderAileronTest.value, 1e-4f);
        Assert.Equal(0.1f, aircraft.SliderElevatorTest.value, 1e-4f);

        // Y re-centres: the elevator drops to 0 and the bank held by the aileron eases off.
        Run(scene, "mouse 250 150 0", "axis Horizontal 1", "axis Vertical 1", "step 10", "axis Horizontal 0");
        // The roll after ten steps of full aileron and elevator, used as the baseline.
        float banked = aircraft.Roll;
        Run(scene, "button JoyButtonY 1", "step 1");
        Assert.Equal(0f, aircraft.SliderElevatorTest.value);
        Run(scene, "axis Vertical 0", "step 10");
        Assert.True(aircraft.Roll > banked);
    }

    [Fact]
    public void TheGliderClimbsInThermalZeroAndTheVariometerFollows()
    {
        Scene scene = Started("set WindMaxSlider 0");
        AircraftController aircraft = scene.AircraftController;
        // 500 steps are 10 s of straight flight into thermal 0, which must lift the glider from 60
        // to above 70.
        Run(scene, "click Continue", "step 500");
        Assert.True(scene.Glider.transform.position.y > 70);
        Assert.True(aircraft.VerticalSpeed > 1);
        Assert.Equal(aircraft.VerticalSpeed.ToString("0.0"), aircraft.VariometerText.text);
        Assert.Equal(aircraft.VerticalSpeed, aircraft.VariometerSlider.value);
        // The pitch is 2^(v / 5), so any climb gives more than 1. For example, 5 m/s gives 2.
        Assert.True(scene.VariometerController.AudioSource.pitch > 1);
        // After 40 s more the glider is sinking, and a negative v gives a pitch below 1.
        Run(scene, "step 2000");
        Assert.True(aircraft.VerticalSpeed < 0);
        Assert.True(scene.VariometerController.AudioSource.pitch < 1);
    }

    [Fact]
    public void WindDriftsTheGliderAndTheUpperDisksAndItsSlidersKeepMinBelowMax()
    {
        // A scene built without Started, so the slider commands and Start can be run by hand.
        Scene scene = new Scene();
        BartController thermals = scene.BartController;
        Run(scene, "set WindMinSlider 1.5", "set WindMaxSlider 1");
        Assert.Equal(1f, thermals.WindMinSlider.value);
        Run(scene, "set WindMinSlider 1.5");
        Assert.Equal(1.5f, thermals.WindMaxSlider.value);
        scene.Start();
        // With minimum and maximum both at 1.5, the wind speed can only be 1.5.
        Assert.Equal(1.5f, thermals.WindSpeed);

        Vector3 wind = thermals.Wind;
        GameObject[] disks = thermals.Thermals[0].DiskContainer.DiskObjects;
        // The offset from the lowest disk of thermal 0 to its top disk, index 5.
        Vector3 drift = disks[5].transform.position - disks[0].transform.position;
        // A positive dot product means the top disk lies downwind of the bottom one.
        Assert.True(drift.x * wind.x + drift.z * wind.z > 0);
        // A horizontal cross product near zero means the offset runs along the wind.
        Assert.Equal(0, drift.x * wind.z - drift.z * wind.x, 1e-2f);

        Run(scene, "click Continue", "step 1");
        // Removing the airspeed along the heading from the velocity leaves the wind, so the glider
        // drifts by exactly the wind horizontally.
        Vector3 overAir = scene.Glider.GetComponent<Rigidbody>().velocity - scene.Glider.transform.forward * scene.AircraftController.AirSpeed;
        Assert.Equal(wind.x, overAir.x, 1e-4f);
        Assert.Equal(wind.z, overAir.z, 1e-4f);
    }

    [Fact]
    public void LandingOpensTheMenuWithoutContinueAndPutsTheGliderBack()
    {
        Scene scene = Started("set WindMaxSlider 0");
        Vector3 start = scene.Glider.transform.position;
        // After landing, the second Continue is ignored because its button is no longer
        // interactable, so the scene stays paused.
        Run(scene, "click Continue", "axis Vertical 1", "step 500", "click Continue", "step 1");
        Assert.True(scene.AircraftController.GameIsPaused);
        Assert.True(scene.AircraftController.Menu.activeInHierarchy);
        Assert.False(scene.AircraftController.ButtonContinue.interactable);
        Assert.True(Distance(start, scene.Glider.transform.position) < 0.5f);
    }

    [Fact]
    public void JoyButton8PausesAndContinueResumes()
    {
        Scene scene = Started();
        // The button is released right after its step, so the pause acts once.
        Run(scene, "click Restart", "step 10", "button JoyButton8 1", "step 1", "button JoyButton8 0");
        Vector3 held = scene.Glider.transform.position;
        Run(scene, "step 10");
        Assert.True(scene.AircraftController.GameIsPaused);
        Assert.True(scene.AircraftController.Menu.activeInHierarchy);
        Assert.True(scene.AircraftController.ButtonContinue.interactable);
        // Paused, the glider does not move at all over ten steps.
        Assert.Equal(held, scene.Glider.transform.position);
        Run(scene, "click Continue", "step 10");
        Assert.False(scene.AircraftController.GameIsPaused);
        Assert.False(scene.AircraftController.Menu.activeInHierarchy);
        Assert.True(Distance(held, scene.Glider.transform.position) > 1);
    }

    [Fact]
    public void PlaybackFliesTheRecordedPathAgainThenOpensTheMenu()
    {
        Scene scene = Started();
        // Records 100 steps of aileron 0.2, then 100 steps of elevator -0.3. JoyButton8 pauses,
        // and Playback puts the glider back and replays the recording.
        Run(scene, "click Restart", "axis Horizontal 0.2", "step 100");
        Vector3 first = scene.Glider.transform.position;
        Run(scene, "axis Horizontal 0", "axis Vertical -0.3", "step 100");
        Vector3 second = scene.Glider.transform.position;
        Run(scene, "axis Vertical 0", "button JoyButton8 1", "step 1", "button JoyButton8 0", "click Playback", "step 100");
        Assert.True(scene.AircraftController.PlaybackPanel.activeInHierarchy);
        Assert.Equal(2, scene.persistentMemoryController.RecordMode);
        // The same controls from the same start, with the thermals kept, give an exactly equal
        // position.
        Assert.Equal(first, scene.Glider.transform.position);
        float halfway = scene.AircraftController.ProgressSlider.value;
        Run(scene, "step 100");
        Assert.Equal(second, scene.Glider.transform.position);
        // The halfway value lies between 1 and 1 below the later value.
        Assert.InRange(halfway, 1, scene.AircraftController.ProgressSlider.value - 1);
        Assert.False(scene.AircraftController.GameIsPaused);
        // With n recorded steps, progress is 100 × steps / (n + 1). That is 100 from step n + 1
        // on, which these two extra steps reach.
        Run(scene, "step 2");
        Assert.Equal(100, scene.AircraftController.ProgressSlider.value);
        Assert.True(scene.AircraftController.Menu.activeInHierarchy);
        Assert.False(scene.AircraftController.ButtonContinue.interactable);
    }

    [Fact]
    public void ShiftKeysTurnTheTrailsOnAndOff()
    {
        Scene scene = Started();
        // LeftShift turns both trails on.
        Run(scene, "click Restart", "key LeftShift", "step 1");
        Assert.True(scene.AircraftController.TrailR_L.emitting && scene.AircraftController.TrailR_R.emitting);
        // After an empty step, RightShift turns both trails off. Each key lasts a single step.
        Run(scene, "step 1", "key RightShift", "step 1");
        Assert.False(scene.AircraftController.TrailR_L.emitting || scene.AircraftController.TrailR_R.emitting);
    }

    [Fact]
    public void JoyButton5And4SwitchTheVariometerToneOffAndOn()
    {
        Scene scene = Started();
        AudioSource tone = scene.VariometerController.AudioSource;
        // Held for two steps, JoyButton5 mutes the tone.
        Run(scene, "click Restart", "button JoyButton5 1", "step 2");
        Assert.True(tone.mute);
        // A button acts again only after every button has been released for a step.
        Run(scene, "button JoyButton5 0", "step 1", "button JoyButton4 1", "step 1");
        // After the release step, JoyButton4 unmutes it.
        Assert.False(tone.mute);
    }

    [Fact]
    public void JoyButtonXHidesTheDisksAndBShowsThem()
    {
        Scene scene = Started();
        BartController.BartType[] thermals = scene.BartController.Thermals;
        // X hides every disk of every thermal, but the birds of the five active thermals stay
        // shown.
        Run(scene, "click Restart", "button JoyButtonX 1", "step 1", "button JoyButtonX 0");
        Assert.DoesNotContain(thermals, thermal => thermal.DiskContainer.DiskObjects.Any(disk => disk.activeInHierarchy));
        Assert.All(thermals.Take(5), thermal => Assert.True(thermal.Bird.activeInHierarchy));
        Run(scene, "step 1", "button JoyButtonB 1", "step 1");
        // After the release step, B shows every disk again: 5 thermals × 6 disks = 30.
        Assert.Equal(30, thermals.Sum(thermal => thermal.DiskContainer.DiskObjects.Count(disk => disk.activeInHierarchy)));
    }

    [Fact]
    public void BirdsCircleTheTopDiskOfEachActiveThermal()
    {
        Scene scene = Started();
        Run(scene, "click Restart", "step 10");
        BartController.BartType[] thermals = scene.BartController.Thermals;
        Vector3[] before = thermals.Take(5).Select(thermal => thermal.Bird.transform.position).ToArray();
        Run(scene, "step 50");
        for (int i = 0; i < 5; i++)
        {
            // Index 5 is the top disk of six.
            Transform top = thermals[i].DiskContainer.DiskObjects[5].transform;
            Vector3 bird = thermals[i].Bird.transform.position;
            // Each bird sits on a circle of radius 0.4 × the top disk's x scale around its centre,
            // at the disk's exact height.
            Assert.Equal(0.4f * top.localScale.x, Distance(top.position, bird), 1e-2f);
            Assert.Equal(top.position.y, bird.y);
            // A bird that moved more than 1 in 50 steps is circling rather than sitting still.
            Assert.True(Distance(before[i], bird) > 1);
        }
    }

    [Fact]
    public void BalloonsLaunchAfterAMinuteDriftRiseAndAreFreedAbove150()
    {
        // The wind is fixed at 1, so the balloon's drift is known.
        Scene scene = Started("set WindMinSlider 1", "set WindMaxSlider 1");
        // 2990 steps are 59.8 s, and no balloon is up yet.
        Run(scene, "click Continue", "step 2990");
        Assert.DoesNotContain(scene.Balloons, balloon => balloon.activeInHierarchy);
        Run(scene, "step 20");
        // 20 more steps reach 60.2 s, and exactly one balloon is active.
        GameObject launched = Assert.Single(scene.Balloons, balloon => balloon.activeInHierarchy);
        Vector3 from = launched.transform.position;
        Vector3 wind = scene.BartController.Wind;
        Run(scene, "step 50");
        // 50 steps are 1 s, so the balloon moves by exactly one wind vector horizontally.
        Assert.Equal(from.x + wind.x, launched.transform.position.x, 1e-2f);
        Assert.Equal(from.z + wind.z, launched.transform.position.z, 1e-2f);
        // A landing opens the menu; a new flight keeps the balloons going.
        for (int i = 0; i < 30000 && launched.activeInHierarchy; i++)
        {
            if (scene.AircraftController.GameIsPaused)
            {
                Run(scene, "click Restart");
            }
            // Up to 30000 steps, or 600 s. Each landing is answered with Restart so that the steps
            // keep running.
            scene.Step();
        }
        Assert.False(launched.activeInHierarchy);
        Assert.True(launched.transform.position.y > 150);
    }

    [Fact]
    public void TheCameraAimsAtTheGliderAndTheFlagTurnsWithTheWind()
    {
        Scene scene = Started();
        Run(scene, "click Restart", "step 100");
        Vector3 toGlider = scene.Glider.transform.position - scene.CameraController.transform.position;
        Vector3 aim = scene.CameraController.transform.forward;
        // This ratio is the cosine of the angle between the aim and the glider. Above 0.9998 means
        // within about 1.1 degrees.
        Assert.True((aim.x * toGlider.x + aim.y * toGlider.y + aim.z * toGlider.z) / toGlider.magnitude > 0.9998f);
        // The flag points opposite the wind direction: a wind direction of 90 gives a flag of 270.
        Assert.Equal((scene.BartController.WindDirection + 180) % 360, scene.FlagController.transform.eulerAngles.y, 1e-2f);
    }

    [Fact]
    public void LiftIsCappedInsideADiskDipsInItsRingAndFadesInTheTopDisk()
    {
        Scene scene = Started("set WindMaxSlider 0");
        BartController thermals = scene.BartController;
        BartController.DiskRef stack = thermals.Thermals[0].DiskContainer;
        Vector3 centre = stack.DiskObjects[2].transform.position;
        // Half the disk's x scale.
        float radius = stack.DiskObjects[2].transform.localScale.x / 2;
        float full = stack.LiftByDisk[2];
        // The expected lift: 0.8 × full at the centre and 0.5 × full at half the radius. Outside
        // the disk it is -2/3 at 1.05 radii, -2 at 1.15 radii and 0 at 1.35 radii.
        Assert.Equal(0.8f * full, thermals.getLift(centre), 1e-3f);
        Assert.Equal(0.5f * full, thermals.getLift(centre + new Vector3(radius / 2, 0, 0)), 1e-3f);
        Assert.Equal(-2f, thermals.getLift(centre + new Vector3(0, 0, radius * 1.15f)), 1e-3f);
        Assert.Equal(-2f / 3, thermals.getLift(centre + new Vector3(radius * 1.05f, 0, 0)), 1e-3f);
        Assert.Equal(0f, thermals.getLift(centre + new Vector3(radius * 1.35f, 0, 0)));
        // The top disk gives half at its centre height and nothing at its upper edge.
        Transform top = stack.DiskObjects[5].transform;
        Vector3 inTop = top.position + new Vector3(top.localScale.x / 4, 0, 0);
        // x scale / 4 is half the radius, so the disk's 0.5 of full lift is halved again by the
        // top disk's fade: 0.5 × 0.5 = 0.25.
        Assert.Equal(0.25f * stack.LiftByDisk[5], thermals.getLift(inTop), 1e-3f);
        // One full height above the centre is outside the top disk, where the lift is 0.
        Assert.Equal(0f, thermals.getLift(inTop + new Vector3(0, top.localScale.y, 0)));
    }

    [Fact]
    public void TheWingInStrongerLiftRises()
    {
        Scene scene = Started("set WindMaxSlider 0");
        Transform disk = scene.BartController.Thermals[0].DiskContainer.DiskObjects[2].transform;
        Run(scene, "click Continue");
        // The right wing is nearer the thermal's centre.
        scene.Glider.transform.position = disk.position - new Vector3(disk.localScale.x / 4, 0, 0);
        Run(scene, "step 1");
        // One step later, the right wing points upward.
        Assert.True(scene.Glider.transform.right.y > 0);
    }

    [Fact]
    public void TheRecorderGivesBackItsStepsInOrderAndEnds()
    {
        // A bare recorder with no scene, driven directly.
        persistentMemoryController memory = new GameObject().AddComponent<persistentMemoryController>();
        memory.initRecorder(1);
        memory.recordControls(new Vector3(1, 0, 0));
        memory.recordControls(new Vector3(2, 0, 0));
        // Mode 2 keeps the two recorded steps and sets the step count back to zero.
        memory.initRecorder(2);
        Assert.Equal(1f, memory.getRecordedControls().x);
        Assert.Equal(2f, memory.getRecordedControls().x);
        // After 2 of 2 steps, progress is 100 × 2 / 3 = 66.
        Assert.True(memory.getPlaybackProgress() < 100);
        memory.getRecordedControls();
        // The third call passes the end: 100 × 3 / 3 = 100.
        Assert.Equal(100, memory.getPlaybackProgress());
        // An empty recording ends at once.
        memory.initRecorder(1);
        // Mode 1 empties the list, so one call gives 100 × 1 / 1 = 100.
        memory.initRecorder(2);
        memory.getRecordedControls();
        Assert.Equal(100, memory.getPlaybackProgress());
    }

    [Fact]
    public void LanguageReadFromJsonKeepsAFieldTheInputLacks()
    {
        LanguageOnDisk saved = new LanguageOnDisk { SelectedLanguage = "Deutsch", NumLanguage = 2 };
        LanguageOnDisk loaded = new LanguageOnDisk();
        loaded.CreateFromJson(saved.SaveToJson());
        Assert.Equal("Deutsch", loaded.SelectedLanguage);
        Assert.Equal(2, loaded.NumLanguage);
        loaded.CreateFromJson("{\"SelectedLanguage\":\"English\"}");
        Assert.Equal("English", loaded.SelectedLanguage);
        // NumLanguage is missing from the second input, so it keeps its 2.
        Assert.Equal(2, loaded.NumLanguage);
    }
}
