/*
 * Drives show and hide transitions for a list of GameObjects, each described by an Obj entry
 * holding show and hide values for scale, local position and CanvasGroup alpha, plus timing. A
 * property is touched only when its show and hide values differ, so equal pairs leave it as it is.
 * Start snaps every object to the state chosen by visible without tweening. Show activates the
 * objects and tweens them with easeShow, while Hide tweens them with easeHide and deactivates each
 * one by coroutine once its tweens finish. Objects whose alpha values differ need a CanvasGroup
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

public class ShowHideTweens : MonoBehaviour
{
    public bool visible = true;
    [SerializeField] AnimationCurve easeShow;
    [SerializeField] AnimationCurve easeHide;

    [SerializeField] Obj[] objects;

    [System.Serializable]
    public class Obj
    {
        public GameObject gameObject;
        public Vector2 scaleShow;
        public Vector2 scaleHide;
        public Vector2 posShow;
        public Vector2 posHide;
        public float alphaShow;
        public float alphaHide;
        public float timeShow;
        public float timeHide;
        public float delayShow;
        public float delayHide;
        /// <summary>
        /// Set by SetDefaults; OnValidate applies the defaults only to entries whose flag is still
        /// false, so entries that already have values keep them.
        /// </summary>
        [HideInInspector] public bool initialyzed;

        /// <summary>
        /// Entries created in code start with 0.4 s timings, unit scale and position, and alpha
        /// going from 1 to 0.
        /// </summary>
        public Obj() { SetDefaults(); }

        [SerializeField]
        public void SetDefaults()
        {
            scaleShow = new Vector2(1, 1);
            scaleHide = new Vector2(1, 1);
            posShow = new Vector2(1, 1);
            posHide = new Vector2(1, 1);
            alphaShow = 1;
            alphaHide = 0;
            timeShow = 0.4f;
            timeHide = 0.4f;
            delayShow = 0;
            delayHide = 0;
            initialyzed = true;
        }
    }
    private void OnValidate()
    {
        foreach (Obj o in objects)
        {
            if (o.initialyzed == false) o.SetDefaults();
        }
    }
    private void Start()
    {
        if (visible)
        {
            foreach (Obj o in objects)
            {
                o.gameObject.SetActive(true);
                // Skipped when show and hide scales are equal, so an object's own scale is kept.
                if (o.scaleShow != o.scaleHide) o.gameObject.transform.localScale = o.scaleShow;
                if (o.posShow != o.posHide) o.gameObject.transform.localPosition = o.posShow;
                if (o.alphaShow != o.alphaHide) o.gameObject.GetComponent<CanvasGroup>().alpha = o.alphaShow;
            }
        }
        else
        {
            foreach (Obj o in objects)
            {
                o.gameObject.SetActive(false);
                if (o.scaleShow != o.scaleHide) o.gameObject.transform.localScale = o.scaleHide;
                if (o.posShow != o.posHide) o.gameObject.transform.localPosition = o.posHide;
                if (o.alphaShow != o.alphaHide) o.gameObject.GetComponent<CanvasGroup>().alpha = o.alphaHide;
            }
        }
    }
    public void Show()
    {
        visible = true;

        // Cancels pending DeactivateObj coroutines from an earlier Hide; without this, an object
        // would be switched off partway through or after showing.
        StopAllCoroutines();
        foreach (Obj o in objects)
        {
            o.gameObject.SetActive(true);
            if (o.scaleShow != o.scaleHide) Tween.LocalScale(o.gameObject.transform, o.scaleShow, o.timeShow, o.delayShow, easeShow);
            if (o.posShow != o.posHide) Tween.LocalPosition(o.gameObject.transform, o.posShow, o.timeShow, o.delayShow, easeShow);
            if (o.alphaShow != o.alphaHide) Tween.CanvasGroupAlpha(o.gameObject.GetComponent<CanvasGroup>(), o.alphaShow, o.timeShow, o.delayShow, easeShow);
        }
    }
    public void Hide()
    {
        visible = false;

        foreach (Obj o in objects)
        {
            // The wait covers the delay plus the tween time, for example 0 + 0.4 = 0.4 s, so
            // deactivation comes just as the hide tweens end.
            StartCoroutine(DeactivateObj(o.gameObject, (o.timeHide+o.delayHide)));
            if (o.scaleShow != o.scaleHide) Tween.LocalScale(o.gameObject.transform, o.scaleHide, o.timeHide, o.delayHide, easeHide);
            if (o.posShow != o.posHide) Tween.LocalPosition(o.gameObject.transform, o.posHide, o.timeHide, o.delayHide, easeHide);
            if (o.alphaShow != o.alphaHide) Tween.CanvasGroupAlpha(o.gameObject.GetComponent<CanvasGroup>(), o.alphaHide, o.timeHide, o.delayHide, easeHide);
        }
    }
    IEnumerator DeactivateObj(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        go.SetActive(false);
    }
}
