/*
 * Activates its own GameObject when Unity calls Awake on it.
 */
using UnityEngine;

public class SetActiveOnAwake : MonoBehaviour {
    private void Awake() {
        gameObject.SetActive(true);
    }
}
