/*
 * Runs the options panel. Showing it starts the microphone through NoiseCeiling and hiding it
 * stops it again. A slider drives the frame scale, and a button list lets the user pick an input
 * device whose name is saved in PlayerPrefs. It also passes on the sound level thresholds that
 * NoiseCeiling derives from its ceiling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
using PitchDetector;

public class OptionsController : MonoBehaviour {

    [SerializeField] private FrameController frameController;
    [SerializeField] private ShowHideTweens SHT;

    [SerializeField] private GameObject scale_menu;
    [SerializeField] private Slider sliderFrameScale;
    [SerializeField] private Button btn_close;
    [SerializeField] private MicrophonePitchDetector microphonePitchDetector;
    [SerializeField] private ButtonsGroup micButtonsGroup;

    [SerializeField] private NoiseCeiling noiseCeilingInstance;

    [SerializeField] private Button btn_license;

    [SerializeField] private Text txt_version;


    private bool visible = false;

    // Start is called before the first frame update
    void Start() {
        // The serialized reference is replaced with the component on this object. Hide runs first
        // so the panel starts closed with the mic stopped.
        SHT = GetComponent<ShowHideTweens>();
        Hide();

        sliderFrameScale.onValueChanged.AddListener((a) => {
            onSliderFrameScaleValueChange();
        });
        btn_close.onClick.AddListener(() => {
            Hide();
        });

        btn_license.onClick.AddListener(() => {
            LoadLicenseScene();
        });
        // Shows the stored license text, or "No License" when none is saved.
        btn_license.GetComponentInChildren<Text>().text = PlayerPrefs.GetString("licenseNumber", "No License");

        // Buttons are added in Microphone.devices order, so a clicked index maps straight back
        // into that array in OnMicSelect.
        micButtonsGroup.RemoveItems();
        foreach (string device in Microphone.devices) {
            micButtonsGroup.AddItem(device);
        }
        micButtonsGroup.SelectByLabel(microphone);
        microphonePitchDetector.SetMicrophone(microphone);
        micButtonsGroup.onMenuBtnClick.AddListener(OnMicSelect);

        txt_version.text = "V" + Application.version;
    }

    private void LoadLicenseScene() {
        StaticClass.CrossSceneInformation = "check_license";
        SceneManager.LoadScene("License");
    }

    public void Show() {
        visible = true;
        SHT.Show();
        scale_menu.SetActive(true);
        // Assigning a different value raises onValueChanged, which passes the same scale back to
        // the frame controller.
        sliderFrameScale.value = frameController.getFrameScale();
        noiseCeilingInstance.StartMic();
        HomeScreenMusic.ShowPopup();
    }

    public void Hide() {
        visible = false;
        SHT.Hide();
        scale_menu.SetActive(false);
        noiseCeilingInstance.StopMic();
        HomeScreenMusic.HidePopup();
    }

    public void Toggle() {
        if (visible) {
            Hide();
        } else {
            Show();
        }
    }

    #region FRAME
    private void onSliderFrameScaleValueChange() {
        frameController.setFrameScale(sliderFrameScale.value, true);
    }
    #endregion

    #region MIC
    /// <summary>
    /// Falls back to the first device when the saved name is not among the current devices. With no
    /// devices at all, the saved name stays.
    /// </summary>
    public string microphone {
        // Example: with "default" saved and devices A and B present, this returns A, while
        // PlayerPrefs still holds "default".
        get {
            string val = PlayerPrefs.GetString("microphone", "default");
            bool deviceExist = false;
            foreach(string device in Microphone.devices) {
                if (val == device) {
                    deviceExist = true;
                    break;
                }
            }

            if (deviceExist) {
                return val;
            } else {
                return Microphone.devices.Length > 0 ? Microphone.devices[0] : val;
            }
        }
        set {
            PlayerPrefs.SetString("microphone", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Expects the device list to be unchanged since Start. The chosen name is saved, then read
    /// back through the getter before it is handed to the detector.
    /// </summary>
    private void OnMicSelect(int index) {
        microphone = Microphone.devices[index];
        microphonePitchDetector.SetMicrophone(microphone);


    }
    #endregion

    #region SoundLevels

    /// <summary>
    /// Each read reflects NoiseCeiling's current ceiling and slider fractions at that moment.
    /// </summary>
    public float soundLevel1DB {
        get {
            return noiseCeilingInstance.level1DB;
        }
    }

    public float soundLevel2DB {
        get {
            return noiseCeilingInstance.level2DB;
        }
    }

    public float soundLevel3DB {
        get {
            return noiseCeilingInstance.level3DB;
        }
    }

    public float soundLevel1VAL {
        get {
            return noiseCeilingInstance.level1VAL;
        }
    }

    public float soundLevel2VAL {
        get {
            return noiseCeilingInstance.level2VAL;
        }
    }

    public float soundLevel3VAL {
        get {
            return noiseCeilingInstance.level3VAL;
        }
    }

    #endregion

}
