/*
 * Scales a UI object in response to pointer events and plays optional MasterAudio sound groups on
 * hover and press. Start records the starting local scale and derives the hover and press targets
 * from it, and each pointer handler tweens toward one of these three sizes. isOver and isDown
 * track pointer state, and OnPointerUp reads isOver to choose its return size. Show and Hide
 * switch the object's active state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Pixelplacement;
using DarkTonic.MasterAudio;

public class ButtonFX : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    Image btnImg;

    [SoundGroup]
    public string hoverSound;
    [SoundGroup]
    public string pressSound;

    Vector2 _scaleIdle;
    Vector2 _scaleOver;
    Vector2 _scalePress;

    [SerializeField] float durationHover = .05f;
    [SerializeField] float durationExit = .01f;

    [SerializeField] float scale = 1f;
    [SerializeField] float scalePress = 1f;

    public bool isOver;
    public bool isDown;

    private void Start()
    {
        _scaleIdle = transform.localScale;
        // Targets are multiples of the starting scale, so scale 1.1 on an idle (1,1) gives a hover
        // size of (1.1,1.1); a value of 1 disables the effect.
        _scaleOver = _scaleIdle * scale;
        _scalePress = _scaleIdle * scalePress;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isOver = true;

        if (hoverSound != "")
            MasterAudio.PlaySoundAndForget(hoverSound);
        Tween.LocalScale(transform, _scaleOver, durationHover, 0, Tween.EaseOut);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOver = false;

        Tween.LocalScale(transform, _scaleIdle, durationExit, 0, Tween.EaseOut);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;

        if (pressSound != "")
            MasterAudio.PlaySoundAndForget(pressSound);
        // Zero duration makes the press size apply at once instead of animating.
        Tween.LocalScale(transform, _scalePress, 0, 0, Tween.EaseOut);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        // Releasing while still over the button returns to the hover size; releasing elsewhere
        // returns to idle.
        if (isOver)
            Tween.LocalScale(transform, _scaleOver, durationExit, 0, Tween.EaseOut);
        else
            Tween.LocalScale(transform, _scaleIdle, durationExit, 0, Tween.EaseOut);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        // Resets scale so a button hidden mid-tween does not reappear resized. Before Start has
        // recorded the idle size, the scale is still the idle one and stays.
        if (_scaleIdle != Vector2.zero) this.gameObject.transform.localScale = _scaleIdle;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
