// Stand-in for Pixelplacement's Tween: each tween waits its delay of game time, then moves the value
// from where it is then to the end over its duration along the curve, on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pixelplacement {
    public static class Tween {
        public static AnimationCurve EaseOut = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.75f), new Keyframe(1, 1));
        private static readonly List<Run> runs = new List<Run>();

        static Tween() {
            Engine.frame += Step;
        }

        private class Run {
            public object target;
            public string property;
            public Func<Vector3> get;
            public Action<Vector3> set;
            public Vector3 start, end;
            public double begin;
            public float duration;
            public AnimationCurve ease;
            public bool begun;
        }

        /// <summary>
        /// Unlike Pixelplacement's Tween, which returns a TweenBase for the running tween, these
        /// methods return nothing in this stub.
        /// </summary>
        public static void LocalScale(Transform target, Vector3 endValue, float duration, float delay = 0, AnimationCurve easeCurve = null) {
            Add(new Run { target = target, property = "localScale", get = () => target.localScale, set = v => target.localScale = v, end = endValue, duration = duration, begin = Engine.time + delay, ease = easeCurve });
        }

        public static void LocalPosition(Transform target, Vector3 endValue, float duration, float delay = 0, AnimationCurve easeCurve = null) {
            Add(new Run { target = target, property = "localPosition", get = () => target.localPosition, set = v => target.localPosition = v, end = endValue, duration = duration, begin = Engine.time + delay, ease = easeCurve });
        }

        public static void CanvasGroupAlpha(CanvasGroup target, float endValue, float duration, float delay, AnimationCurve easeCurve) {
            Add(new Run { target = target, property = "alpha", get = () => new Vector3(target.alpha, 0, 0), set = v => target.alpha = v.x, end = new Vector3(endValue, 0, 0), duration = duration, begin = Engine.time + delay, ease = easeCurve });
        }

        /// <summary>A new tween of a property stops the one running on the same target.</summary>
        private static void Add(Run run) {
            runs.RemoveAll(other => other.target == run.target && other.property == run.property);
            runs.Add(run);
            if (run.duration <= 0 && run.begin <= Engine.time) Advance(run);
        }

        private static void Step() {
            foreach (Run run in runs.ToArray()) if (run.begin <= Engine.time + 1e-6) Advance(run);
        }

        private static void Advance(Run run) {
            if (!run.begun) {
                run.start = run.get();
                run.begun = true;
            }
            float t = run.duration <= 0 ? 1 : Math.Min(1, (float)((Engine.time - run.begin + 1e-6) / run.duration));
            float k = run.ease == null ? t : run.ease.Evaluate(t);
            run.set(new Vector3(run.start.x + (run.end.x - run.start.x) * k, run.start.y + (run.end.y - run.start.y) * k, run.start.z + (run.end.z - run.start.z) * k));
            if (t >= 1) runs.Remove(run);
        }
    }
}
