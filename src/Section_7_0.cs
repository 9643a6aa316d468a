/*
 * Script with no methods, holding only an options controller reference.
 */
using UnityEngine;

public class Section_7_0 : MonoBehaviour {
    public OptionsController optionsController;
}
