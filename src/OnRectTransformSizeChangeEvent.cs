/*
 * Raises onChange whenever Unity reports that this RectTransform's dimensions changed.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnRectTransformSizeChangeEvent : MonoBehaviour {

    public UnityEvent onChange = new UnityEvent();

    void OnRectTransformDimensionsChange()
    {
        onChange.Invoke();
    }
}
