/*
 * Switches the app between the home screen and one section at a time. Each section is built from a
 * prefab chosen by a two-part id such as "S3_1". AddSection destroys the current instance, creates
 * the new one under the container and hands it the shared pitch detector and options controller;
 * ShowHomeScreen destroys the instance and shows the home screen. NextSubSection and
 * PrevSubSection read the digits back out of sectionID to cycle through variants 0 to 2 of a
 * section. A help prefab and a help popup filled from serialized entries sit alongside.
 */
using UnityEngine;

public class SectionManager : MonoBehaviour {


    [SerializeField] private PitchDetector.MicrophonePitchDetector detector;
    [SerializeField] private OptionsController optionsController;

    [SerializeField] private GameObject homeScreen;
    [SerializeField] private GameObject sectionContainer;

    [SerializeField] private GameObject PrefabS0_0;
    [SerializeField] private GameObject PrefabS0_1;
    [SerializeField] private GameObject PrefabS0_2;
    
    [SerializeField] private GameObject PrefabS1_0;
    [SerializeField] private GameObject PrefabS1_1;
    [SerializeField] private GameObject PrefabS1_2;

    [SerializeField] private GameObject PrefabS2_0;
    [SerializeField] private GameObject PrefabS2_1;
    [SerializeField] private GameObject PrefabS2_2;

    [SerializeField] private GameObject PrefabS3_0;
    [SerializeField] private GameObject PrefabS3_1;
    [SerializeField] private GameObject PrefabS3_2;

    [SerializeField] private GameObject PrefabS4_0;
    [SerializeField] private GameObject PrefabS4_1;
    [SerializeField] private GameObject PrefabS4_2;

    [SerializeField] private GameObject PrefabS5_0;
    [SerializeField] private GameObject PrefabS5_1;
    [SerializeField] private GameObject PrefabS5_2;

    [SerializeField] private GameObject PrefabS6_0;

    [SerializeField] private GameObject PrefabS7_0;
    [SerializeField] private GameObject PrefabS7_1;
    [SerializeField] private GameObject PrefabS7_2;

    [SerializeField] private GameObject PrefabSHelp;



    [SerializeField] private SubsectionHelp subsectionHelp;

    /// <summary>
    /// Indexed by ShowSubsectionHelp; each entry supplies the popup's title, body and audio clip.
    /// </summary>
    [SerializeField] private SubsectionHelpData[] subsectionHelpDatas;
    [System.Serializable]
    private class SubsectionHelpData {
        public string titleText, bodyText;
        public AudioClip audioClip;
    }

    /// <summary>
    /// The single live section instance, destroyed only through RemoveSection.
    /// </summary>
    private GameObject addedSection = null;
    /// <summary>
    /// Either "Home" or the last "S{a}_{b}" id given to AddSection; the help section leaves it
    /// unchanged.
    /// </summary>
    private string sectionID = "";

    public void ShowHomeScreen() {
        // The device may sleep again on the home screen, while sections set NeverSleep.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        homeScreen.SetActive(true);
        RemoveSection();
        HomeScreenMusic.ShowHomeScreen();
        sectionID = "Home";
    }

    public void HideHomeScreen () {
        homeScreen.SetActive(false);
        HomeScreenMusic.HideHomeScreen();
    }

    public void AddSection (int index1, int index2) {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Removing first keeps at most one section under the container. Destroy takes effect at
        // the end of the frame, so the old instance still exists while the new one is created.
        RemoveSection();
        sectionID = "S" + index1.ToString() + "_" + index2.ToString();
        // An id with no case, such as S6_1 or S8_0, instantiates nothing. The home screen is still
        // hidden and sectionID keeps the new id.
        switch (sectionID) {
            case "S0_0":
                addedSection = Instantiate(PrefabS0_0, sectionContainer.transform, false);
                addedSection.GetComponent<Section_0_0>().detector = detector;
                addedSection.GetComponent<Section_0_0>().optionsController = optionsController;
                break;
            case "S0_1":
                addedSection = Instantiate(PrefabS0_1, sectionContainer.transform, false);
                addedSection.GetComponent<Section_0_1>().detector = detector;
                addedSection.GetComponent<Section_0_1>().optionsController = optionsController;
                break;
            case "S0_2":
                addedSection = Instantiate(PrefabS0_2, sectionContainer.transform, false);
                addedSection.GetComponent<Section_0_2>().detector = detector;
                addedSection.GetComponent<Section_0_2>().optionsController = optionsController;
                break;

            case "S1_0":
                addedSection = Instantiate(PrefabS1_0, sectionContainer.transform, false);
                addedSection.GetComponent<Section_1_0>().detector = detector;
                addedSection.GetComponent<Section_1_0>().optionsController = optionsController;
                break;
            case "S1_1":
                addedSection = Instantiate(PrefabS1_1, sectionContainer.transform, false);
                // Here and in several other variants, the prefab is set up through the variant-0
                // section component, so that prefab must carry it. If it doesn't, GetComponent
                // returns null and the assignment throws.
                addedSection.GetComponent<Section_1_0>().detector = detector;
                addedSection.GetComponent<Section_1_0>().optionsController = optionsController;
                break;
            case "S1_2":
                addedSection = Instantiate(PrefabS1_2, sectionContainer.transform, false);
                addedSection.GetComponent<Section_1_0>().detector = detector;
                addedSection.GetComponent<Section_1_0>().optionsController = optionsController;
                break;

            case "S2_0":
                addedSection = Instantiate(PrefabS2_0, sectionContainer.transform, false);
                addedSection.GetComponent<Section_2_0>().detector = detector;
                addedSection.GetComponent<Section_2_0>().optionsController = optionsController;
                break;
            case "S2_1":
                addedSection = Instantiate(PrefabS2_1, sectionContainer.transform, false);
                addedSection.GetComponent<Section_2_0>().detector = detector;
                addedSection.GetComponent<Section_2_0>().optionsController = optionsController;
                break;
            case "S2_2":
                addedSection = Instantiate(PrefabS2_2, sectionContainer.transform, false);
                addedSection.GetComponent<Section_2_0>().detector = detector;
                addedSection.GetComponent<Section_2_0>().optionsController = optionsController;
                break;

            case "S3_0":
                addedSection = Instantiate(PrefabS3_0, sectionContainer.transform, false);
                addedSection.GetComponent<Section_3_0>().detector = detector;
                addedSection.GetComponent<Section_3_0>().optionsController = optionsController;
                break;
            case "S3_1":
                addedSection = Instantiate(PrefabS3_1, sectionContainer.transform, false);
                addedSection.GetComponent<Section_3_0>().detector = detector;
                addedSection.GetComponent<Section_3_0>().optionsController = optionsController;
                break;
            case "S3_2":
                addedSection = Instantiate(PrefabS3_2, sectionContainer.transform, false);
                addedSection.GetComponent<Section_3_0>().detector = detector;
                addedSection.GetComponent<Section_3_0>().optionsController = optionsController;
                break;

            case "S4_0":
                addedSection = Instantiate(PrefabS4_0, sectionContainer.transform, false);
                addedSection.GetComponent<Section_4_0>().detector = detector;
                addedSection.GetComponent<Section_4_0>().optionsController = optionsController;
                break;
            case "S4_1":
                addedSection = Instantiate(PrefabS4_1, sectionContainer.transform, false);
                addedSection.GetComponent<Section_4_1>().detector = detector;
                addedSection.GetComponent<Section_4_1>().optionsController = optionsController;
                break;
            case "S4_2":
                addedSection = Instantiate(PrefabS4_2, sectionContainer.transform, false);
                addedSection.GetComponent<Section_4_0>().detector = detector;
                addedSection.GetComponent<Section_4_0>().optionsController = optionsController;
                break;

            case "S5_0":
                addedSection = Instantiate(PrefabS5_0, sectionContainer.transform, false);
                addedSection.GetComponent<Section_5_0>().detector = detector;
                addedSection.GetComponent<Section_5_0>().optionsController = optionsController;
                break;
            case "S5_1":
                addedSection = Instantiate(PrefabS5_1, sectionContainer.transform, false);
                addedSection.GetComponent<Section_5_0>().detector = detector;
                addedSection.GetComponent<Section_5_0>().optionsController = optionsController;
                break;
            case "S5_2":
                addedSection = Instantiate(PrefabS5_2, sectionContainer.transform, false);
                addedSection.GetComponent<Section_5_0>().detector = detector;
                addedSection.GetComponent<Section_5_0>().optionsController = optionsController;
                break;

            case "S6_0":
                addedSection = Instantiate(PrefabS6_0, sectionContainer.transform, false);
                addedSection.GetComponent<Section_6_0>().detector = detector;
                addedSection.GetComponent<Section_6_0>().optionsController = optionsController;
                break;

            // Section 7 variants receive only the options controller, not the detector.
            case "S7_0":
                addedSection = Instantiate(PrefabS7_0, sectionContainer.transform, false);
                addedSection.GetComponent<Section_7_0>().optionsController = optionsController;
                break;
            case "S7_1":
                addedSection = Instantiate(PrefabS7_1, sectionContainer.transform, false);
                addedSection.GetComponent<Section_7_0>().optionsController = optionsController;
                break;
            case "S7_2":
                addedSection = Instantiate(PrefabS7_2, sectionContainer.transform, false);
                addedSection.GetComponent<Section_7_0>().optionsController = optionsController;
                break;
        }

        HideHomeScreen();
    }

    /// <summary>
    /// Reads one digit at index 1 and one at index 3, so each part of the id must be a single
    /// digit. For example, "S3_2" becomes 3 and 3, which wraps to 0 and loads "S3_0". "Home" is
    /// skipped because it doesn't start with "S", and S6_0 is skipped because it has one variant.
    /// Needs sectionID to be set by ShowHomeScreen or AddSection first.
    /// </summary>
    public void NextSubSection () {
        if (sectionID != "S6_0") {
            if (sectionID.Substring(0, 1) == "S") {
                int s1 = int.Parse(sectionID.Substring(1, 1));
                int s2 = int.Parse(sectionID.Substring(3, 1));
                s2 += 1;
                s2 = s2 > 2 ? 0 : s2;
                AddSection(s1, s2);
            }
        }
    }

    /// <summary>
    /// Same parsing in reverse: "S5_0" wraps back to "S5_2".
    /// </summary>
    public void PrevSubSection() {
        if (sectionID != "S6_0") {
            if (sectionID.Substring(0, 1) == "S") {
                int s1 = int.Parse(sectionID.Substring(1, 1));
                int s2 = int.Parse(sectionID.Substring(3, 1));
                s2 -= 1;
                s2 = s2 < 0 ? 2 : s2;
                AddSection(s1, s2);
            }
        }
    }

    /// <summary>
    /// Leaves sectionID and the sleep timeout as they were on the previous screen, so later Next or
    /// Prev calls work from that section's id.
    /// </summary>
    public void AddHelpSection() {
        RemoveSection();
        addedSection = Instantiate(PrefabSHelp, sectionContainer.transform, false);
        HideHomeScreen();
    }

    /// <summary>
    /// index1 must be within subsectionHelpDatas, otherwise the array access throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void ShowSubsectionHelp (int index1) {
        subsectionHelp.Show(subsectionHelpDatas[index1].titleText, subsectionHelpDatas[index1].bodyText, subsectionHelpDatas[index1].audioClip);
    }

    public void HideSubsectionHelp () {
        subsectionHelp.Hide();
    }

    public void RemoveSection() {
        // Unity's bool conversion is false for null or already destroyed objects, so a repeat call
        // skips Destroy.
        if (addedSection) {
            Destroy(addedSection);
        }
    }
}
