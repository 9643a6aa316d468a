/*
 * Drives the example program end to end through MainScene. Each test first writes fresh microphone
 * WAV files, then steers the program with text commands such as "click Options", "slide Level2
 * 0.5", "enter", "down", "up" and "wait 0.3", and finds objects by name. Results are read from the
 * stub engine: active flags, local scales, Text contents, Image colours, AudioSource state,
 * PlayerPrefs and the active scene. PlayerPrefs point at a temporary file chosen once in the
 * static constructor and are emptied in memory before each test. Values saved in one test
 * therefore do not reach the next, while a second MainScene.Start within a test reads them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NAudio.Wave;
using PitchDetector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the design, through the example's scene as the program builds it, then the
/// rules those jobs rest on.
/// </summary>
public class JobsTest {
    /// <summary>
    /// Runs before any test touches PlayerPrefs, so the stub's file property resolves to a fresh
    /// temporary file instead of PlayerPrefs.txt in the working folder.
    /// </summary>
    static JobsTest() {
        Environment.SetEnvironmentVariable("PLAYER_PREFS", Path.Combine(Directory.CreateTempSubdirectory("prefs").FullName, "PlayerPrefs.txt"));
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so this clears the stub's in-memory prefs every
    /// time; the file on disk is left as it is.
    /// </summary>
    public JobsTest() {
        PlayerPrefs.DeleteAll();
    }

    static float Silence(int i) { return 0; }
    /// <summary>
    /// A 440 Hz sine at the WAV's 44100 Hz rate with amplitude 0.5; its RMS is about 0.354, and
    /// 20·log10(0.354) ≈ -9, the "-9dB" the tests expect for it.
    /// </summary>
    static float Tone(int i) { return 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / 44100); }

    /// <summary>Writes one second of each microphone device (silence when none), then starts.</summary>
    static void Start(params (string name, Func<int, float> wave)[] devices) {
        // A new folder for each call keeps devices written by earlier tests out of the stub's
        // device list, which is every WAV file in MIC_DIR.
        string folder = Directory.CreateTempSubdirectory("mics").FullName;
        foreach ((string name, Func<int, float> wave) in devices.Length > 0 ? devices : new[] { ("silence", (Func<int, float>)Silence) }) {
            // 44100 samples at 44100 Hz, 16-bit mono, make exactly one second per device.
            using (WaveFileWriter writer = new WaveFileWriter(Path.Combine(folder, name + ".wav"), new WaveFormat(44100, 16, 1))) {
                for (int i = 0; i < 44100; i++) writer.WriteSample(wave(i));
            }
        }
        Environment.SetEnvironmentVariable("MIC_DIR", folder);
        MainScene.Start();
    }

    static void Run(params string[] commands) {
        foreach (string command in commands) MainScene.Run(command);
    }

    static GameObject Find(string name) { return MainScene.Find(name); }
    static T Get<T>(string name) { return Find(name).GetComponent<T>(); }
    static float ScaleX(string name) { return Find(name).transform.localScale.x; }
    /// <summary>
    /// Any colour other than opaque white counts as lit, so the checks do not depend on the exact
    /// highlight colour.
    /// </summary>
    static bool Lit(string name) { return !Get<Image>(name).color.Equals(new Color32(255, 255, 255, 255)); }

    static string Sections() {
        List<string> names = new List<string>();
        // Names of the open section objects under Sections, comma-joined; an empty string means no
        // section is open.
        foreach (Transform child in Find("Sections").transform) names.Add(child.gameObject.name);
        return string.Join(",", names);
    }

    static StringWriter CaptureOutput() {
        // Console output, including every line from the stub Debug.Log and LogWarning, goes to
        // this writer from here on.
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        return output;
    }

    [Fact]
    public void HomeScreenShowsWithMusicAndLetsTheScreenSleep() {
        Start();
        // Opening a section hides home and stops the music; Home must undo all of it, close the
        // section and give the sleep timeout back to the system setting.
        Run("click S0_0");
        Assert.False(Find("HomeScreen").activeSelf);
        Assert.False(Get<AudioSource>("Music").isPlaying);
        Run("click Home");
        Assert.True(Find("HomeScreen").activeSelf);
        Assert.Equal("", Sections());
        Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
        Assert.True(Get<AudioSource>("Music").isPlaying);
    }

    [Fact]
    public void SectionOpensFromHomeWithDetectorAndOptions() {
        Start();
        Run("click S4_2");
        // The S4_2 button opens a Section_4_0 component, which must share the one Detector and
        // OptionsPanel in the scene rather than get copies.
        Assert.Equal("PrefabS4_2(Clone)", Sections());
        Section_4_0 section = Get<Section_4_0>("PrefabS4_2(Clone)");
        Assert.Same(Get<MicrophonePitchDetector>("Detector"), section.detector);
        Assert.Same(Get<OptionsController>("OptionsPanel"), section.optionsController);
        Assert.False(Find("HomeScreen").activeSelf);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
    }

    [Fact]
    public void NextAndPrevCycleTheSubsections() {
        Start();
        Run("click S2_0", "click Next");
        // With three subsections, S2_0 then Next gives S2_1, two more Next wrap through S2_2 to
        // S2_0, and Prev from S2_0 wraps back to S2_2.
        Assert.Equal("PrefabS2_1(Clone)", Sections());
        Run("click Next", "click Next");
        Assert.Equal("PrefabS2_0(Clone)", Sections());
        Run("click Prev");
        Assert.Equal("PrefabS2_2(Clone)", Sections());
    }

    [Fact]
    public void HelpSectionOpensAndKeepsThePlaceOfTheSectionBefore() {
        Start();
        Run("click HelpSection");
        Assert.Equal("PrefabSHelp(Clone)", Sections());
        Assert.False(Find("HomeScreen").activeSelf);
        Run("click Home", "click S3_1");
        // Called directly while S3_1 is open; Next then continues from S3_1 to S3_2, not from the
        // help section.
        Get<SectionManager>("SectionManager").AddHelpSection();
        Run("click Next");
        Assert.Equal("PrefabS3_2(Clone)", Sections());
    }

    [Fact]
    public void SubsectionHelpShowsTheTipAndClosesIt() {
        Start();
        Run("click S0_0", "click Tip");
        AudioSource voice = Get<AudioSource>("SubsectionHelp");
        Assert.True(Find("SubsectionHelp").activeSelf);
        Assert.Equal("Breathing", Get<Text>("HelpTitle").text);
        Assert.Equal("Breathe in slowly, then hum.", Get<Text>("HelpBody").text);
        Assert.Equal("help0", voice.clip.name);
        Assert.True(voice.isPlaying);
        // The half-second wait lets the closing fade finish before the panel is checked as
        // switched off.
        Run("click HelpClose", "wait 0.5");
        Assert.False(voice.isPlaying);
        Assert.False(Find("SubsectionHelp").activeSelf);
    }

    [Fact]
    public void OptionsPanelOpensWithTheMicAndClosesWithTheMusicBack() {
        Start();
        MicrophonePitchDetector detector = Get<MicrophonePitchDetector>("Detector");
        AudioSource music = Get<AudioSource>("Music");
        Run("click Options");
        Assert.True(Find("OptionsPanel").activeSelf);
        Assert.True(detector.Record);
        Assert.False(music.isPlaying);
        Run("click Close", "wait 0.5");
        Assert.False(Find("OptionsPanel").activeSelf);
        Assert.False(detector.Record);
        Assert.True(music.isPlaying);
        // Two clicks in a row toggle the panel open and shut again, so it ends closed with the mic
        // off.
        Run("click Options", "click Options", "wait 0.5");
        Assert.False(Find("OptionsPanel").activeSelf);
        Assert.False(detector.Record);
    }

    [Fact]
    public void FrameScaleIsSavedAndComesBackAtStart() {
        Start();
        // 0.8 lies inside the slider's default 0..1 range, so the stub setter keeps it and sends
        // it to onValueChanged.
        Run("click Options", "slide FrameScale 0.8");
        Assert.Equal(0.8f, ScaleX("Frame"));
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("frameScale", 1));
        // A second Start rebuilds the scene with the prefs still in memory, so the saved 0.8 comes
        // back.
        MainScene.Start();
        Assert.Equal(0.8f, ScaleX("Frame"));
    }

    [Fact]
    public void MicrophoneButtonsSelectSaveAndSwitchTheDetector() {
        // Saved before Start so the program finds "tone" as the chosen device from the outset.
        PlayerPrefs.SetString("microphone", "tone");
        Start(("silence", Silence), ("tone", Tone));
        Run("click Options", "wait 0.3");
        Assert.True(Lit("tone"));
        Assert.False(Lit("silence"));
        Assert.Equal("-9dB", Get<Text>("Db").text);
        // Switching to the silent file must change the reading from the tone's -9dB to "-80dB", a
        // finite floor rather than minus infinity.
        Run("click silence", "wait 0.3");
        Assert.True(Lit("silence"));
        Assert.False(Lit("tone"));
        Assert.Equal("silence", PlayerPrefs.GetString("microphone", ""));
        Assert.Equal("-80dB", Get<Text>("Db").text);
    }

    [Fact]
    public void LicenseButtonOpensTheLicenseScene() {
        Start();
        Run("click Options");
        Assert.Equal("No License", Get<Text>("License").text);
        Run("click License");
        Assert.Equal("License", SceneManager.GetActiveScene().name);
        Assert.Equal("check_license", StaticClass.CrossSceneInformation);
    }

    [Fact]
    public void VersionShowsTheProgramVersion() {
        Start();
        // The stub's Application.version is the entry assembly's version, so the text is "V"
        // followed by that.
        Assert.Equal("V" + Application.version, Get<Text>("Version").text);
    }

    [Fact]
    public void LiveLevelMovesTheBarsAndHandlesAndQueuesPitches() {
        Start(("tone", Tone));
        Run("click Options", "wait 0.3");
        Assert.Equal("-9dB", Get<Text>("Db").text);
        Assert.Equal(0.2f, ScaleX("MicScale"), 2);
        Assert.True(Lit("Handle1"));
        Assert.True(Lit("Handle2"));
        Assert.False(Lit("Handle3"));
        NoiseCeiling meter = Get<NoiseCeiling>("NoiseCeiling");
        // drawQueue is private, so reflection reads it and each entry's public pitch field; the
        // 440 Hz tone must appear within 5 Hz.
        ICollection queue = (ICollection)typeof(NoiseCeiling).GetField("drawQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(meter);
        List<float> pitches = new List<float>();
        foreach (object entry in queue) {
            pitches.Add((float)entry.GetType().GetField("pitch").GetValue(entry));
        }
        Assert.Contains(pitches, pitch => Math.Abs(pitch - 440) < 5);
        // A long listen keeps only the latest entries.
        Run("wait 13");
        Assert.Equal(256, queue.Count);
    }

    [Fact]
    public void NoiseCeilingIsRecordedSavedAndLaidOut() {
        System.Random random = new System.Random(1);
        // Seed 1 makes the noise repeatable; uniform noise in ±0.01 has RMS 0.01/√3 ≈ 0.0058,
        // about -44.8 dB, inside the -47..-43 range checked below.
        Start(("noise", i => 0.01f * (float)(random.NextDouble() * 2 - 1)));
        Run("click Options", "click RecNoise");
        Assert.True(Find("RecOverlay").activeSelf);
        Run("wait 1");
        // The counter steps 3, 2, 1 one second apart, and 9.5 seconds after the click the overlay
        // is gone.
        Assert.Equal("3", Get<Text>("RecCounter").text);
        Run("wait 1");
        Assert.Equal("2", Get<Text>("RecCounter").text);
        Run("wait 1");
        Assert.Equal("1", Get<Text>("RecCounter").text);
        Run("wait 6.5");
        Assert.False(Find("RecOverlay").activeSelf);
        float ceiling = PlayerPrefs.GetFloat("noiseCeilingDB", 0);
        Assert.InRange(ceiling, -47f, -43f);
        float ratio = ScaleX("CeilingScale");
        // For a ceiling of -45 dB the ratio is 1 - (-45)/(-50) = 0.1, and Level3 is then 400 × 0.9
        // = 360 wide.
        Assert.Equal(1 - ceiling / (ceiling - 5), ratio, 3);
        Assert.Equal(400 * (1 - ratio), Get<RectTransform>("Level3").sizeDelta.x, 2);
    }

    [Fact]
    public void ThresholdsAreSavedAndPassedOnByTheOptions() {
        Start();
        Run("click Options", "slide Level2 0.5");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("level2Scale", 0));
        MainScene.Start();
        Run("click Options");
        Assert.Equal(0.5f, Get<Slider>("Level2").value);
        OptionsController options = Get<OptionsController>("OptionsPanel");
        // Only Level2 was moved: 0.5 maps to -20 dB, while Level1 and Level3 are still expected at
        // -36 and -8 dB.
        Assert.Equal(-36f, options.soundLevel1DB, 3);
        Assert.Equal(-20f, options.soundLevel2DB, 3);
        Assert.Equal(-8f, options.soundLevel3DB, 3);
        // Each linear threshold lies between the ceiling (0.03) and 1.
        Assert.Equal(0.127f, options.soundLevel1VAL, 3);
        Assert.Equal(0.515f, options.soundLevel2VAL, 3);
        Assert.Equal(0.806f, options.soundLevel3VAL, 3);
    }

    [Fact]
    public void OptionsButtonScalesAndSoundsOnHoverPressAndRelease() {
        Start();
        StringWriter output = CaptureOutput();
        Run("enter Options", "wait 0.1");
        // Hover grows the button to 1.1, press shrinks it to 0.9, and release while still hovered
        // returns to 1.1; the 0.1 s waits let the size settle.
        Assert.Equal(1.1f, ScaleX("Options"), 3);
        Run("down Options");
        Assert.Equal(0.9f, ScaleX("Options"), 3);
        Run("up Options", "wait 0.1");
        Assert.Equal(1.1f, ScaleX("Options"), 3);
        Assert.Contains("sound: hover", output.ToString());
        Assert.Contains("sound: press", output.ToString());
        // Shown before its first Start, a button keeps its idle size.
        GameObject hidden = new GameObject("Hidden");
        // Inactive, so its Start has not run when Show is called.
        hidden.SetActive(false);
        hidden.AddComponent<ButtonFX>().Show();
        Run("wait 0.1");
        Assert.Equal(1f, hidden.transform.localScale.x);
    }

    [Fact]
    public void HideFadesThenSwitchesOffAndShowCancelsAPendingHide() {
        Start();
        // HelpClose at 0.5 s starts the fade; 0.2 s later the panel is still on and partly faded,
        // and 0.5 s after the close it is off at alpha 0.
        Run("click Tip", "wait 0.5", "click HelpClose", "wait 0.2");
        Assert.True(Find("SubsectionHelp").activeSelf);
        Assert.InRange(Get<CanvasGroup>("SubsectionHelp").alpha, 0.01f, 0.99f);
        Run("wait 0.3");
        Assert.False(Find("SubsectionHelp").activeSelf);
        Assert.Equal(0, Get<CanvasGroup>("SubsectionHelp").alpha);
        // Tip right after HelpClose must cancel the pending hide, so a second later the panel is
        // still on at full alpha.
        Run("click Tip", "click HelpClose", "click Tip", "wait 1");
        Assert.True(Find("SubsectionHelp").activeSelf);
        Assert.Equal(1, Get<CanvasGroup>("SubsectionHelp").alpha);
    }

    [Fact]
    public void Level1SizeChangeReachesItsListener() {
        Start();
        StringWriter output = CaptureOutput();
        Run("click Options");
        // The stub Vector2 prints with two decimals, which is why the size is matched as "(355.56,
        // 100.00)".
        Assert.Contains("Level1 size (355.56, 100.00)", output.ToString());
    }

    [Fact]
    public void BackgroundGetsOneOfItsSprites() {
        Start();
        // Any of the three names is accepted, so whichever sprite is chosen the test passes.
        Assert.Contains(Get<SpriteRenderer>("Background").sprite.name, new[] { "bg1", "bg2", "bg3" });
    }

    [Fact]
    public void NextStaysAtHomeAndAtS6_0AndAPairWithNoSectionEmptiesSections() {
        Start();
        // Next with no section open leaves home as it is; at S6_0, Next then Prev must still show
        // S6_0.
        Run("click Next");
        Assert.Equal("", Sections());
        Assert.True(Find("HomeScreen").activeSelf);
        Run("click S6_0", "click Next", "click Prev");
        Assert.Equal("PrefabS6_0(Clone)", Sections());
        // Pair 6,1 has no section, so the open one must go with nothing in its place; the wait
        // runs a step before checking.
        Get<SectionManager>("SectionManager").AddSection(6, 1);
        Run("wait 0.1");
        Assert.Equal("", Sections());
    }

    [Fact]
    public void MicrophoneFallsBackToTheFirstDeviceWhenTheSavedOneIsGone() {
        // "unplugged" is not among the WAV devices, so the first device in the stub's ordinal
        // order, "a", must be chosen.
        PlayerPrefs.SetString("microphone", "unplugged");
        Start(("a", Silence), ("b", Silence));
        Run("click Options");
        Assert.True(Lit("a"));
        Assert.False(Lit("b"));
    }

    [Fact]
    public void LevelBarClampsAtBothEndsAndEachHandleLightsOnItsOwn() {
        Start();
        Run("click Options");
        NoiseCeiling meter = Get<NoiseCeiling>("NoiseCeiling");
        // The third argument is a dB level: 6 clamps the bar to scale 0 with Handle3 lit, -30
        // lights Handle1 alone, and -80 clamps it to 1 with Handle1 off.
        meter.DrawPitch(new List<float>(), 2048, 6);
        Assert.Equal(0, ScaleX("MicScale"));
        Assert.True(Lit("Handle3"));
        meter.DrawPitch(new List<float>(), 2048, -30);
        Assert.True(Lit("Handle1"));
        Assert.False(Lit("Handle2"));
        Assert.False(Lit("Handle3"));
        meter.DrawPitch(new List<float>(), 2048, -80);
        Assert.Equal(1, ScaleX("MicScale"));
        Assert.False(Lit("Handle1"));
    }

    [Fact]
    public void ReleaseAwayFromTheOptionsButtonReturnsItToIdleSize() {
        Start();
        // Pressed and released with no enter, the pointer never hovered, so the button returns to
        // 1 rather than the hover size 1.1.
        Run("down Options", "up Options", "wait 0.1");
        Assert.Equal(1f, ScaleX("Options"), 3);
    }

    [Fact]
    public void SecondRecNoisePressRestartsTheRecording() {
        Start();
        // The second press at 2 s restarts the run: a single run closes by 9.5 s, yet at 10 s the
        // overlay is still on, and it closes by 11.5 s, which is 9.5 s after the restart.
        Run("click Options", "click RecNoise", "wait 2", "click RecNoise", "wait 8");
        Assert.True(Find("RecOverlay").activeSelf);
        Run("wait 1.5");
        Assert.False(Find("RecOverlay").activeSelf);
    }
}
