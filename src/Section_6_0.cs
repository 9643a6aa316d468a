/*
 * Script with no methods, holding a pitch detector and an options controller.
 */
using UnityEngine;

public class Section_6_0 : MonoBehaviour {
    public PitchDetector.MicrophonePitchDetector detector;
    public OptionsController optionsController;
}
