using UnityEngine;

/// <summary>
/// The home screen music. It plays while the home screen is shown and no popup is open, and is
/// paused otherwise.
/// </summary>
public class HomeScreenMusic : MonoBehaviour {

    [SerializeField] private AudioSource audioSource;

    private static HomeScreenMusic instance;
    private static bool homeScreenShown = false;
    private static bool popupShown = false;

    private void Awake() {
        instance = this;
    }

    public static void ShowHomeScreen() {
        homeScreenShown = true;
        UpdateMusic();
    }

    public static void HideHomeScreen() {
        homeScreenShown = false;
        UpdateMusic();
    }

    public static void ShowPopup() {
        popupShown = true;
        UpdateMusic();
    }

    public static void HidePopup() {
        popupShown = false;
        UpdateMusic();
    }

    private static void UpdateMusic() {
        if (instance == null) {
            return;
        }
        if (homeScreenShown && !popupShown) {
            // Play resumes a paused source; on a playing one it would restart the music.
            if (!instance.audioSource.isPlaying) {
                instance.audioSource.Play();
            }
        } else {
            instance.audioSource.Pause();
        }
    }
}
