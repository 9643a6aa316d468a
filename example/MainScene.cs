// Plays the part of Unity's player: builds scene Main from the project's classes as its scene file
// would (serialized fields set by reflection, buttons wired to the scripts), and runs the commands
// typed on the input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using PitchDetector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each command advances game time by one frame of 1/30 s; wait converts seconds to frames with
/// this, so wait 1 runs 30 frames.
/// </summary>
public static class MainScene {
    public const float FrameTime = 1f / 30;

    /// <summary>Loads scene Main, builds it, shows the home screen and runs one frame.</summary>
    public static void Start() {
        SceneManager.LoadScene("Main");
        // The home screen is shown before any frame has run, so the Start of every active script
        // built here runs afterwards, in the frame that follows, with all fields already set.
        Build().ShowHomeScreen();
        Engine.RunFrame(FrameTime);
    }

    /// <summary>
    /// AddComponent calls Awake at once on an active object, before Set fills its fields, so Awake
    /// sees them empty; Start, run in the first frame, sees the finished scene. The returned
    /// manager is the one Start shows the home screen through.
    /// </summary>
    public static SectionManager Build() {
        MicrophonePitchDetector detector = Add<MicrophonePitchDetector>("Detector", null);
        FrameController frame = Add<FrameController>("Frame", null);
        // The frame it scales is its own transform, so the saved scale shows on Frame's
        // localScale.
        Set(frame, "frame", frame.transform);
        HomeScreenMusic music = Add<HomeScreenMusic>("Music", null);
        // The field and GetComponent below reach the same AudioSource, so the clip named music is
        // the one HomeScreenMusic plays and pauses.
        Set(music, "audioSource", music.gameObject.AddComponent<AudioSource>());
        music.GetComponent<AudioSource>().clip = new AudioClip { name = "music" };
        RandomSprite background = Add<RandomSprite>("Background", null);
        background.gameObject.AddComponent<SpriteRenderer>();
        Set(background, "sprites", new[] { new Sprite { name = "bg1" }, new Sprite { name = "bg2" }, new Sprite { name = "bg3" } });

        GameObject prefabs = New("Prefabs", null);
        // Templates live under this inactive object, so behaviours under it get no Awake, Start or
        // Update. Instantiate copies each object's own active flag, which stays on, so a copy
        // comes alive under an active parent.
        prefabs.SetActive(false);
        GameObject micItem = New("PrefabMic", prefabs);
        // ButtonsGroup needs an Image and a Button on the item itself and a Text below it, which
        // GetComponentInChildren finds on the Label child.
        micItem.AddComponent<Image>();
        micItem.AddComponent<Button>();
        Add<Text>("Label", micItem);

        // Options panel: its controller comes before its tweens, so its Start hides the panel.
        OptionsController options = Add<OptionsController>("OptionsPanel", null);
        GameObject panel = options.gameObject;
        Tweens(panel);
        Slider frameScale = Add<Slider>("FrameScale", panel);
        frameScale.minValue = 0.5f;
        frameScale.maxValue = 1.5f;
        // 1 is also the scale FrameController uses when none is saved.
        frameScale.value = 1;
        ButtonsGroup mics = Add<ButtonsGroup>("Mics", panel);
        Set(mics, "itemPrefab", micItem);
        Button license = Add<Button>("License", panel);
        license.gameObject.AddComponent<Text>();
        NoiseCeiling noiseCeiling = Add<NoiseCeiling>("NoiseCeiling", panel);
        // This field is public and set directly; the private ones go through Set.
        noiseCeiling.detector = detector;
        Set(options, "frameController", frame, "scale_menu", New("ScaleMenu", panel), "sliderFrameScale", frameScale,
            "btn_close", Add<Button>("Close", panel), "microphonePitchDetector", detector, "micButtonsGroup", mics,
            "noiseCeilingInstance", noiseCeiling, "btn_license", license, "txt_version", Add<Text>("Version", panel));

        GameObject meter = noiseCeiling.gameObject;
        GameObject overlay = New("RecOverlay", meter);
        // CeilingScale and CeilingScale2 get Wide's 400 by 20 size, while every other object keeps
        // the default 100 by 100. The overlay fades through its own ShowHideTweens, separate from
        // the panel's.
        Set(noiseCeiling, "btn_rec_noise", Add<Button>("RecNoise", meter), "txt_db", Add<Text>("Db", meter),
            "txt_val", Add<Text>("Val", meter), "micScale", New("MicScale", meter).transform,
            "micNoiseCeillingScale", Wide("CeilingScale", meter), "micNoiseCeillingScale2", Wide("CeilingScale2", meter),
            "noiseCeilingMark", New("CeilingMark", meter).transform, "micScale2", New("MicScale2", meter).transform,
            "noiseCeilingMark2", New("CeilingMark2", meter).transform, "SHTRecordNoiseUI", Tweens(overlay),
            "txt_rec_counter", Add<Text>("RecCounter", overlay), "recNoiseCeilingTimeScale", New("RecTimeScale", overlay).transform);
        // Pairs each slider with a handle child: for i = 2, slider_level2 gets Level2 and
        // slider2_handle gets Handle2 under it.
        for (int i = 1; i <= 3; i++) {
            Slider level = Add<Slider>("Level" + i, meter);
            Set(noiseCeiling, "slider_level" + i, level, "slider" + i + "_handle", Add<Image>("Handle" + i, level.gameObject));
        }
        GameObject level1 = Find("Level1");
        // Logs Level1's size each time onChange fires, so size changes appear among the command
        // output.
        level1.AddComponent<OnRectTransformSizeChangeEvent>().onChange.AddListener(() => {
            Debug.Log("Level1 size " + ((RectTransform)level1.transform).sizeDelta);
        });

        SubsectionHelp help = Add<SubsectionHelp>("SubsectionHelp", null);
        // SHT fades the popup's own object, so HelpClose, added under it later, fades with the
        // title and body.
        Set(help, "txt_title", Add<Text>("HelpTitle", help.gameObject), "txt_body", Add<Text>("HelpBody", help.gameObject),
            "audioSource", help.gameObject.AddComponent<AudioSource>(), "SHT", Tweens(help.gameObject));

        // The section prefabs and the home screen's buttons, one for each pair SectionManager knows.
        SectionManager manager = Add<SectionManager>("SectionManager", null);
        GameObject homeScreen = New("HomeScreen", null);
        // Only private instance fields are read. Each one whose name starts with PrefabS gets a
        // new template under Prefabs and, apart from the help one, a section script and a home
        // screen button.
        foreach (FieldInfo field in typeof(SectionManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
            if (!field.Name.StartsWith("PrefabS")) continue;
            GameObject prefab = New(field.Name, prefabs);
            field.SetValue(manager, prefab);
            if (field.Name == "PrefabSHelp") {
                // The help prefab gets no section script, and its button calls AddHelpSection
                // instead of AddSection.
                Add<Button>("HelpSection", homeScreen).onClick.AddListener(manager.AddHelpSection);
                continue;
            }
            // The pair is read from fixed positions as single digits: PrefabS4_1 has 4 at index 7
            // and 1 at index 9, giving group 4 and subsection 1.
            int group = field.Name[7] - '0', subsection = field.Name[9] - '0';
            Assembly scripts = typeof(SectionManager).Assembly;
            // When no class Section_group_subsection exists, the group's Section_group_0 is used;
            // if neither exists, GetType gives null and AddComponent throws.
            prefab.AddComponent(scripts.GetType("Section_" + group + "_" + subsection) ?? scripts.GetType("Section_" + group + "_0"));
            // The button is named from index 6 on, so PrefabS4_1 gives S4_1. Group and subsection
            // are declared inside the loop, so each listener keeps its own pair.
            Add<Button>(field.Name.Substring(6), homeScreen).onClick.AddListener(() => manager.AddSection(group, subsection));
        }
        Type helpData = typeof(SectionManager).GetNestedType("SubsectionHelpData", BindingFlags.NonPublic);
        // The nested type is private, so the entry is made by reflection. The array must have that
        // element type for SetValue on subsectionHelpDatas to accept it.
        Array helpDatas = Array.CreateInstance(helpData, 1);
        helpDatas.SetValue(Activator.CreateInstance(helpData), 0);
        Set(helpDatas.GetValue(0), "titleText", "Breathing", "bodyText", "Breathe in slowly, then hum.", "audioClip", new AudioClip { name = "help0" });
        Set(manager, "detector", detector, "optionsController", options, "homeScreen", homeScreen,
            "sectionContainer", New("Sections", null), "subsectionHelp", help, "subsectionHelpDatas", helpDatas);

        Add<Button>("Home", null).onClick.AddListener(manager.ShowHomeScreen);
        Add<Button>("Next", null).onClick.AddListener(manager.NextSubSection);
        Add<Button>("Prev", null).onClick.AddListener(manager.PrevSubSection);
        // Tip always asks for help entry 0, the only one built above.
        Add<Button>("Tip", null).onClick.AddListener(() => manager.ShowSubsectionHelp(0));
        Add<Button>("HelpClose", help.gameObject).onClick.AddListener(manager.HideSubsectionHelp);
        Button optionsButton = Add<Button>("Options", null);
        optionsButton.onClick.AddListener(options.Toggle);
        Set(optionsButton.gameObject.AddComponent<ButtonFX>(), "hoverSound", "hover", "pressSound", "press", "scale", 1.1f, "scalePress", 0.9f);
        return manager;
    }

    /// <summary>Runs one command, then one frame; wait runs its own frames.</summary>
    public static void Run(string line) {
        // Splits once, into the command word and the rest kept whole: click Next gives name Next,
        // and slide FrameScale 1.2 gives name FrameScale 1.2. A bare word leaves name null.
        string[] words = line.Trim().Split(' ', 2);
        string name = words.Length > 1 ? words[1] : null;
        PointerEventData pointer = new PointerEventData();
        switch (words[0]) {
            case "click":
                Button button = Active<Button>(name);
                if (button != null) button.onClick.Invoke();
                break;
            case "slide":
                // The value comes after the last space, so an object name may hold spaces:
                // FrameScale 1.2 gives split 10, name FrameScale and value 1.2. With no space,
                // split is -1 and Substring throws; Program catches that and prints the error.
                int split = name.LastIndexOf(' ');
                Slider slider = Active<Slider>(name.Substring(0, split));
                if (slider != null) slider.value = float.Parse(name.Substring(split + 1), CultureInfo.InvariantCulture);
                break;
            case "enter":
                // Any component on the object that implements the interface answers, and
                // GetComponent returns the first one.
                Active<IPointerEnterHandler>(name)?.OnPointerEnter(pointer);
                break;
            case "exit":
                Active<IPointerExitHandler>(name)?.OnPointerExit(pointer);
                break;
            case "down":
                Active<IPointerDownHandler>(name)?.OnPointerDown(pointer);
                break;
            case "up":
                Active<IPointerUpHandler>(name)?.OnPointerUp(pointer);
                break;
            case "wait":
                // Seconds are rounded to whole frames: wait 0.5 gives 15 frames, while wait 0.01
                // gives 0.3, rounded to 0, so no frame runs. The return skips the extra frame at
                // the end.
                for (int i = Mathf.RoundToInt(float.Parse(name, CultureInfo.InvariantCulture) / FrameTime); i > 0; i--) Engine.RunFrame(FrameTime);
                return;
            case "show":
                Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", sleepTimeout " + Screen.sleepTimeout);
                if (name == null) {
                    foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) Show(root, "");
                } else if (Find(name) != null) {
                    Show(Find(name), "");
                } else {
                    Console.WriteLine("no object " + name);
                }
                break;
            default:
                Console.WriteLine("unknown command " + words[0]);
                break;
        }
        // Every command but wait ends with one frame, even an unknown command or a miss; a command
        // that throws skips it.
        Engine.RunFrame(FrameTime);
    }

    /// <summary>The object NAME, an active one before an inactive one; null when there is none.</summary>
    public static GameObject Find(string name) {
        // Walks the scene depth first. A later match replaces the kept one only when the later one
        // is active and the kept one is not, so among several active ones the first wins. For
        // example, the template Label under inactive Prefabs loses to an active copy of it.
        GameObject found = null;
        foreach (GameObject gameObject in All(SceneManager.GetActiveScene().GetRootGameObjects())) {
            if (gameObject.name == name && (found == null || gameObject.activeInHierarchy && !found.activeInHierarchy)) found = gameObject;
        }
        return found;
    }

    /// <summary>
    /// Yields each object before its children, roots in scene order and children in transform
    /// order.
    /// </summary>
    private static IEnumerable<GameObject> All(IEnumerable<GameObject> gameObjects) {
        foreach (GameObject gameObject in gameObjects) {
            yield return gameObject;
            List<GameObject> children = new List<GameObject>();
            foreach (Transform child in gameObject.transform) children.Add(child.gameObject);
            foreach (GameObject child in All(children)) yield return child;
        }
    }

    private static T Active<T>(string name) where T : class {
        // Inactive objects count as absent, as a hidden control cannot be used; a null name finds
        // nothing.
        GameObject gameObject = name == null ? null : Find(name);
        T found = gameObject != null && gameObject.activeInHierarchy ? gameObject.GetComponent<T>() : null;
        if (found == null) Console.WriteLine("no active " + typeof(T).Name + " named " + name);
        return found;
    }

    private static void Show(GameObject gameObject, string indent) {
        // The cast holds because every GameObject here is made with a RectTransform as its first
        // component.
        RectTransform rect = (RectTransform)gameObject.transform;
        // activeSelf shows the object's own flag, so a child under an inactive parent still prints
        // active; the Vector2 casts drop z.
        string line = indent + gameObject.name + (gameObject.activeSelf ? " active" : " inactive") + " scale " + (Vector2)rect.localScale
            + " position " + (Vector2)rect.localPosition + " size " + rect.sizeDelta;
        Text text = gameObject.GetComponent<Text>();
        Image image = gameObject.GetComponent<Image>();
        Slider slider = gameObject.GetComponent<Slider>();
        CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        AudioSource audioSource = gameObject.GetComponent<AudioSource>();
        // These tests use Object's bool conversion, which is false both for a missing component
        // and for a destroyed one.
        if (text) line += " text \"" + text.text + "\"";
        if (image) line += " color " + image.color;
        if (slider) line += " value " + slider.value.ToString(CultureInfo.InvariantCulture);
        // Alpha prints with two decimals, so 0.5 shows as 0.50.
        if (canvasGroup) line += " alpha " + canvasGroup.alpha.ToString("0.00", CultureInfo.InvariantCulture);
        if (spriteRenderer) line += " sprite " + (spriteRenderer.sprite ? spriteRenderer.sprite.name : "none");
        if (audioSource) line += " clip " + (audioSource.clip ? audioSource.clip.name : "none") + (audioSource.isPlaying ? " playing" : " not playing");
        Console.WriteLine(line);
        foreach (Transform child in gameObject.transform) Show(child.gameObject, indent + "  ");
    }

    private static GameObject New(string name, GameObject parent) {
        GameObject gameObject = new GameObject(name);
        // A new object starts as a root; setting the parent moves it under the parent and awakens
        // it there if it is active.
        if (parent != null) gameObject.transform.parent = parent.transform;
        return gameObject;
    }

    private static T Add<T>(string name, GameObject parent) where T : Component {
        // On an active parent, Awake runs inside AddComponent; under Prefabs it waits until a copy
        // is made.
        return New(name, parent).AddComponent<T>();
    }

    private static Transform Wide(string name, GameObject parent) {
        GameObject gameObject = New(name, parent);
        ((RectTransform)gameObject.transform).sizeDelta = new Vector2(400, 20);
        return gameObject.transform;
    }

    /// <summary>ShowHideTweens over the object itself, fading its CanvasGroup.</summary>
    private static ShowHideTweens Tweens(GameObject gameObject) {
        // The CanvasGroup goes on first, so it is already there when ShowHideTweens is added and
        // awoken.
        gameObject.AddComponent<CanvasGroup>();
        ShowHideTweens tweens = gameObject.AddComponent<ShowHideTweens>();
        // Every caller's object is active, so Awake has already run by now; visible is set before
        // Start, which runs in the first frame.
        tweens.visible = false;
        Set(tweens, "objects", new[] { new ShowHideTweens.Obj { gameObject = gameObject } });
        return tweens;
    }

    /// <summary>Sets fields by name, as a scene file does: name, value, name, value, ...</summary>
    private static void Set(object target, params object[] namesAndValues) {
        // Pairs are read two at a time, so an odd count runs past the end and throws. An unknown
        // name makes GetField return null and SetValue throw. Private fields of base classes are
        // not searched.
        for (int i = 0; i < namesAndValues.Length; i += 2) {
            target.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, namesAndValues[i + 1]);
        }
    }
}
