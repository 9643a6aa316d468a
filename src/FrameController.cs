using UnityEngine;

/// <summary>
/// Scales the frame evenly; the scale is saved in PlayerPrefs and applied again at Start.
/// </summary>
public class FrameController : MonoBehaviour {

    [SerializeField] private Transform frame;

    void Start() {
        setFrameScale(getFrameScale(), false);
    }

    public float getFrameScale() {
        return PlayerPrefs.GetFloat("frameScale", 1);
    }

    public void setFrameScale(float scale, bool save) {
        frame.localScale = new Vector3(scale, scale, 1);
        if (save) {
            PlayerPrefs.SetFloat("frameScale", scale);
            PlayerPrefs.Save();
        }
    }
}
