using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Help popup of a subsection: a title, a body and a spoken clip.
/// </summary>
public class SubsectionHelp : MonoBehaviour {

    [SerializeField] private Text txt_title;
    [SerializeField] private Text txt_body;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private ShowHideTweens SHT;

    public void Show(string title, string body, AudioClip clip) {
        txt_title.text = title;
        txt_body.text = body;
        audioSource.clip = clip;
        audioSource.Play();
        SHT.Show();
    }

    public void Hide() {
        audioSource.Stop();
        SHT.Hide();
    }
}
