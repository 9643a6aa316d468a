/*
 * Measures microphone loudness against a recorded noise ceiling and drives level meters and three
 * threshold sliders. Levels arrive two ways: DrawPitch listens to the detector's pitch event and
 * receives a dB value, while Update polls the detector each frame. RecordNoiseCeiling runs a
 * countdown, then for five seconds lets Update keep the maximum of both readings as the new
 * ceiling. That ceiling is then saved to PlayerPrefs and used to lay out the ceiling bars and the
 * sliders. The sliders hold fractions persisted in PlayerPrefs, and the level DB and VAL
 * properties turn those fractions into thresholds above the ceiling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pixelplacement;
using PitchDetector;
using UnityEngine.Events;

public class NoiseCeiling : MonoBehaviour {
    public MicrophonePitchDetector detector;
    /// <summary>
    /// Filled by DrawPitch and trimmed from the front to drawQueueLength entries, so the oldest
    /// slices are dropped first.
    /// </summary>
    private Queue<PitchTime> drawQueue = new Queue<PitchTime>();
    /// <summary>
    /// The queue keeps only the latest entries, about six seconds of 1024-sample blocks at 44100 Hz.
    /// </summary>
    private int drawQueueLength = 256;
    [SerializeField] private Button btn_rec_noise;
    [SerializeField] private Text txt_db;
    [SerializeField] private Text txt_val;
    [SerializeField] private Text txt_rec_counter;

    [SerializeField] private Transform micScale;
    [SerializeField] private Transform micNoiseCeillingScale;
    [SerializeField] private Transform recNoiseCeilingTimeScale;
    [SerializeField] private Transform noiseCeilingMark;

    private float appTime;
    private float analysisTime;

    /// <summary>
    /// Floor the dB ceiling is reset to before a recording, so any measured level above -60 raises
    /// it.
    /// </summary>
    private float minDB = -60;
    /// <summary>
    /// DrawPitch stores pitches only when a block's dB is above this value; quieter blocks become a
    /// single silent entry.
    /// </summary>
    private float dbThres = -40;
    public float DbThreshold {
        get {
            return dbThres;
        }
        set {
            dbThres = value;
        }
    }
    /// <summary>
    /// Default until PlayerPrefs holds a saved ceiling. The level DB properties expect it to be
    /// negative, since they scale it toward 0.
    /// </summary>
    private float _noiseCeilingDB = -40f;

    [SerializeField] private Transform micScale2;
    [SerializeField] private Transform micNoiseCeillingScale2;
    [SerializeField] private Transform noiseCeilingMark2;


    [SerializeField] private ShowHideTweens SHTRecordNoiseUI;

    private float maxDB;
    private bool recordingNoise = false;

    private float lastDB;
    private float lastNoiseVAL;

    private bool micStarted = false;

    #region LEVELS

    [SerializeField] private Slider slider_level1;
    [SerializeField] private Slider slider_level2;
    [SerializeField] private Slider slider_level3;
    [SerializeField] private Image slider1_handle;
    [SerializeField] private Image slider2_handle;
    [SerializeField] private Image slider3_handle;

    private float _level1Scale = 0.1f;
    private float _level2Scale = 0.4f;
    private float _level3Scale = 0.8f;

    /// <summary>
    /// Ceiling for the value Update reads from MicrophoneLevelMaxDecibels. The VAL properties treat
    /// 1 as the top of that range.
    /// </summary>
    private float _noiseCeilingVAL = 0.03f;

    private Color32 sliderHandleIdle = new Color32(255, 255, 255, 255);
    private Color32 sliderHandleActive = new Color32(255, 112, 112, 255);

    /// <summary>
    /// Each getter reloads from PlayerPrefs, using the current field as the fallback. Reading the
    /// property therefore also refreshes the backing field that the DB and VAL properties read. The
    /// setter saves at once.
    /// </summary>
    public float level1Scale {
        get {
            _level1Scale = PlayerPrefs.GetFloat("level1Scale", _level1Scale);
            return _level1Scale;
        }
        set {
            _level1Scale = value;
            PlayerPrefs.SetFloat("level1Scale", _level1Scale);
            PlayerPrefs.Save();
        }
    }
    public float level2Scale {
        get {
            _level2Scale = PlayerPrefs.GetFloat("level2Scale", _level2Scale);
            return _level2Scale;
        }
        set {
            _level2Scale = value;
            PlayerPrefs.SetFloat("level2Scale", _level2Scale);
            PlayerPrefs.Save();
        }
    }
    public float level3Scale {
        get {
            _level3Scale = PlayerPrefs.GetFloat("level3Scale", _level3Scale);
            return _level3Scale;
        }
        set {
            _level3Scale = value;
            PlayerPrefs.SetFloat("level3Scale", _level3Scale);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Multiplying a negative ceiling by (1 - scale) moves it toward 0 dB: ceiling -40 with scale
    /// 0.1 gives -36, with 0.8 gives -8. These read the backing field, not the PlayerPrefs-backed
    /// property.
    /// </summary>
    public float level1DB {
        get {
            return _noiseCeilingDB * (1 - _level1Scale);
        }
    }
    public float level2DB {
        get {
            return _noiseCeilingDB * (1 - _level2Scale);
        } 
    }
    public float level3DB {
        get {
            return _noiseCeilingDB * (1 - _level3Scale);
        }
    }
    /// <summary>
    /// Interpolates from the ceiling up to 1: ceiling 0.03 with scale 0.1 gives 0.03 + 0.97 * 0.1 =
    /// 0.127.
    /// </summary>
    public float level1VAL {
        get {
            return _noiseCeilingVAL + (1 - _noiseCeilingVAL) * _level1Scale;
        }
    }
    public float level2VAL {
        get {
            return _noiseCeilingVAL + (1 - _noiseCeilingVAL) * _level2Scale;
        }
    }
    public float level3VAL {
        get {
            return _noiseCeilingVAL + (1 - _noiseCeilingVAL) * _level3Scale;
        }
    }
    #endregion

    /// <summary>
    /// Without a detector, no listeners are added and the UI is never laid out. The ceilings are
    /// loaded before SetNoiseCeilingUI because the layout is computed from them.
    /// </summary>
    private void Start() {
        if (detector == null) {
            Debug.LogWarning("Pitch detector not set");
            return;
        }
        detector.onPitchDetected.AddListener(DrawPitch);

        btn_rec_noise.onClick.AddListener(() => {
            StartRecNoise();
        });

        //LEVELS
        slider_level1.onValueChanged.AddListener((a) => {
            // Saving through the property writes PlayerPrefs on every slider change.
            level1Scale = slider_level1.value;
            print(level1DB.ToString() + " " + level1Scale.ToString());
        });
        slider_level2.onValueChanged.AddListener((a) => {
            level2Scale = slider_level2.value;
        });
        slider_level3.onValueChanged.AddListener((a) => {
            level3Scale = slider_level3.value;
        });

        GetNoiseCeilingDB();
        GetNoiseCeilingVAL();
        SetNoiseCeilingUI();
    }

    /// <summary>
    /// micStarted records that recording is wanted; Update uses it to turn recording back on
    /// whenever the detector has stopped.
    /// </summary>
    public void StartMic() {
        micStarted = true;
        if (detector != null) detector.Record = true;
    }

    public void StopMic() {
        micStarted = false;
        if (detector != null) detector.Record = false;
    }

    /// <summary>
    /// If recording has stopped while the mic is wanted, it is restarted each frame. Nothing below
    /// updates while not recording, nor without a detector.
    /// </summary>
    private void Update() {
        if (detector == null) return;
        if (detector.Record == false) {
            if (micStarted) {
                StartMic();
            }
            return;
        }

        // Read every frame while recording; it feeds the second meter and, during a ceiling
        // recording, the VAL ceiling. The dB ceiling instead takes lastDB, the latest value
        // DrawPitch received, so it only moves when pitch events arrive.
        lastNoiseVAL = detector.MicrophoneLevelMaxDecibels(-1);
        micScale2.localScale = new Vector2(1 - GetDBRatio(lastNoiseVAL), 1); 
        txt_val.text = lastNoiseVAL.ToString();
        if (recordingNoise) {
            _noiseCeilingDB = Mathf.Max(lastDB, _noiseCeilingDB);
            _noiseCeilingVAL = Mathf.Max(lastNoiseVAL, _noiseCeilingVAL);
        }
    }

    /// <summary>
    /// Maps dB to 0..1, with zero placed 5 dB below the ceiling. With ceiling -40 the divisor is
    /// -45, so -45 dB or lower gives 0, -20 gives 1 - 20/45 ≈ 0.56, and 0 dB gives 1.
    /// </summary>
    private float GetDBRatio(float dbVal) {
        float ratio = 1 - dbVal / (_noiseCeilingDB - 5);
        ratio = ratio < 0 ? 0 : ratio;
        ratio = ratio > 1 ? 1 : ratio;
        return ratio;
    }
    /// <summary>
    /// Clamps to 0..1 without rescaling.
    /// </summary>
    private float GetVALRatio(float val) {
        float ratio = val;
        ratio = ratio < 0 ? 0 : ratio;
        ratio = ratio > 1 ? 1 : ratio;
        return ratio;
    }

    /// <summary>
    /// Listener for the detector's pitch event, called once per analysed block with the pitches
    /// found, the block length in samples and the block's level. It updates the first meter and
    /// label, appends timing slices to the queue, and lights each slider handle whose threshold the
    /// level exceeds.
    /// </summary>
    public void DrawPitch(List<float> pitchList, int samples, float db) {
        lastDB = db;

        float ratio = GetDBRatio(db);

        micScale.localScale = new Vector2(1 - ratio, 1);
        txt_db.text = Mathf.RoundToInt(db) + "dB";

        // Block duration in seconds, split evenly among the pitches. For example, 1024 samples at
        // 44100 Hz give about 0.0232 s, or about 0.0116 s each for two pitches. The float cast
        // keeps the division from being integer.
        float dt = (float) samples / detector.micSampleRate;
        if (pitchList.Count > 0 && db > dbThres) {
            foreach (float pitch in pitchList) {
                drawQueue.Enqueue(new PitchTime(pitch, dt / pitchList.Count, db));
            }
        } else {
            // No pitch or too quiet: one entry with pitch 0 covers the whole block.
            drawQueue.Enqueue(new PitchTime(0, dt, db));
        }
        while (drawQueue.Count > drawQueueLength) {
            drawQueue.Dequeue();
        }

        // With ceiling -40 and scale 0.4, for example, the second handle lights above -24 dB.
        if (db > level1DB) {
            slider1_handle.color = sliderHandleActive;
        } else {
            slider1_handle.color = sliderHandleIdle;
        }

        if(db > level2DB) {
            slider2_handle.color = sliderHandleActive;
        }else {
            slider2_handle.color = sliderHandleIdle;
        }
        if (db > level3DB) {
            slider3_handle.color = sliderHandleActive;
        }else {
            slider3_handle.color = sliderHandleIdle;
        }
    }

    /// <summary>
    /// One slice of the history: a pitch (0 for silence), its duration in seconds and the block's
    /// dB.
    /// </summary>
    private class PitchTime {
        public float pitch, dt, db;
        public PitchTime(float pitch, float dt, float db) {
            this.pitch = pitch;
            this.dt = dt;
            this.db = db;
        }
    }

    #region NOISE_CEILING

    /// <summary>
    /// StopCoroutine with a string stops only coroutines started with that same string, as this one
    /// is. Pressing again therefore restarts the countdown from the beginning.
    /// </summary>
    private void StartRecNoise() {
        StopCoroutine("RecordNoiseCeiling");
        StartCoroutine("RecordNoiseCeiling");
    }

    /// <summary>
    /// Setters update the live value and save it immediately.
    /// </summary>
    public void SetNoiseCeilingDB(float value) {
        _noiseCeilingDB = value;
        PlayerPrefs.SetFloat("noiseCeilingDB", _noiseCeilingDB);
        PlayerPrefs.Save();
    }

    public void SetNoiseCeilingVAL(float value) {
        _noiseCeilingVAL = value;
        PlayerPrefs.SetFloat("noiseCeilingVAL", _noiseCeilingVAL);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Getters reload from PlayerPrefs, keep the current field as the fallback when nothing is
    /// stored, and cache the result in the field.
    /// </summary>
    public float GetNoiseCeilingDB() {
        _noiseCeilingDB = PlayerPrefs.GetFloat("noiseCeilingDB", _noiseCeilingDB);
        return _noiseCeilingDB;
    }

    public float GetNoiseCeilingVAL() {
        _noiseCeilingVAL = PlayerPrefs.GetFloat("noiseCeilingVAL", _noiseCeilingVAL);
        return _noiseCeilingVAL;
    }

    /// <summary>
    /// Lays out both ceiling bars and the three sliders from the ceiling's dB ratio. Each bar is
    /// scaled to the ratio and its mark is placed at the first bar's x plus width * ratio. Each
    /// slider gets the remaining width and starts at that mark. With ceiling -40 the ratio is about
    /// 0.11, so on a 400-unit bar the mark sits about 44 units in and the sliders are about 356
    /// wide.
    /// </summary>
    private void SetNoiseCeilingUI() {

        float ratio = GetDBRatio(_noiseCeilingDB);

        micNoiseCeillingScale.localScale = new Vector2(ratio, 1);
        noiseCeilingMark.localPosition = new Vector2(micNoiseCeillingScale.localPosition.x + micNoiseCeillingScale.GetComponent<RectTransform>().sizeDelta.x * ratio, micNoiseCeillingScale.localPosition.y);

        micNoiseCeillingScale2.localScale = new Vector2(ratio, 1);
        noiseCeilingMark2.localPosition = new Vector2(micNoiseCeillingScale.localPosition.x + micNoiseCeillingScale.GetComponent<RectTransform>().sizeDelta.x * ratio, micNoiseCeillingScale2.localPosition.y);

        //LEVELS
        RectTransform micScaleRT = micNoiseCeillingScale.GetComponent<RectTransform>();
        float micW = micScaleRT.sizeDelta.x * ratio;
        RectTransform level1RT = slider_level1.GetComponent<RectTransform>();
        RectTransform level2RT = slider_level2.GetComponent<RectTransform>();
        RectTransform level3RT = slider_level3.GetComponent<RectTransform>();
        Vector2 uiw = new Vector2(micScaleRT.sizeDelta.x - (micScaleRT.sizeDelta.x * ratio), level1RT.sizeDelta.y);
        level1RT.sizeDelta = uiw;
        level1RT.localPosition = new Vector2(micNoiseCeillingScale.transform.localPosition.x + micW, level1RT.localPosition.y);
        level2RT.sizeDelta = uiw;
        level2RT.localPosition = new Vector2(micNoiseCeillingScale.transform.localPosition.x + micW, level2RT.localPosition.y);
        level3RT.sizeDelta = uiw;
        level3RT.localPosition = new Vector2(micNoiseCeillingScale.transform.localPosition.x + micW, level3RT.localPosition.y);

        // Assigning a different value raises onValueChanged, which saves it back through the level
        // properties.
        slider_level1.value = level1Scale;
        slider_level2.value = level2Scale;
        slider_level3.value = level3Scale;
    }


    /// <summary>
    /// Shows the recording panel, waits one second, then counts 3, 2, 1 a second apart and shows a
    /// status text. It then records for five seconds while the time bar tweens from scale 0 to 1.
    /// Only after that are the ceilings saved and the layout rebuilt.
    /// </summary>
    private IEnumerator RecordNoiseCeiling() {
        SHTRecordNoiseUI.Show();

        recNoiseCeilingTimeScale.localScale = new Vector2(0, 1);
        txt_rec_counter.text = "";

        yield return new WaitForSeconds(1f);

        txt_rec_counter.text = "3";
        yield return new WaitForSeconds(1f);
        txt_rec_counter.text = "2";
        yield return new WaitForSeconds(1f);
        txt_rec_counter.text = "1";
        yield return new WaitForSeconds(1f);
        txt_rec_counter.text = "ĮRAŠOMA";

        recordingNoise = true;
        // Resetting to the floor lets Update's Mathf.Max settle on the loudest level heard in this
        // window instead of keeping the old ceiling.
        _noiseCeilingDB = minDB;
        _noiseCeilingVAL = 0;
        Tween.LocalScale(recNoiseCeilingTimeScale, new Vector2(1, 1), 5f);
        yield return new WaitForSeconds(5f);

        recordingNoise = false;
        SetNoiseCeilingDB(_noiseCeilingDB);
        SetNoiseCeilingVAL(_noiseCeilingVAL);
        SetNoiseCeilingUI();
        SHTRecordNoiseUI.Hide();
    }

    #endregion
}
