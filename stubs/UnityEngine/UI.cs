// Stand-in for Unity's UI components, UnityEvents, pointer event interfaces and scene management
// (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
    }

    public class Image : Component {
        public Color32 color = new Color32(255, 255, 255, 255);
    }

    public class Button : Component {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Component {
        public float minValue = 0;
        public float maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        private float _value;

        /// <summary>Kept within minValue..maxValue; a different value is sent to onValueChanged.</summary>
        public float value {
            get { return _value; }
            set {
                float clamped = value < minValue ? minValue : value > maxValue ? maxValue : value;
                if (clamped == _value) return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }
}

namespace UnityEngine.Events {
    public class UnityEventBase {
        internal List<Delegate> listeners = new List<Delegate>();

        internal UnityEventBase Copy() {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>(listeners);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase {
        public void AddListener(Action call) { listeners.Add(call); }

        public void Invoke() {
            foreach (Action call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(Action<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0) {
            foreach (Action<T0> call in listeners.ToArray()) call(arg0);
        }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase {
        public void AddListener(Action<T0, T1, T2> call) { listeners.Add(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2) {
            foreach (Action<T0, T1, T2> call in listeners.ToArray()) call(arg0, arg1, arg2);
        }
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData { }

    public interface IPointerEnterHandler {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;

        /// <summary>
        /// Returns every root the stub engine holds, whatever this scene's name is; Unity returns
        /// only the roots of that scene.
        /// </summary>
        public GameObject[] GetRootGameObjects() { return Engine.roots.ToArray(); }
    }

    /// <summary>The project holds no scene files: a loaded scene is empty until something builds it.</summary>
    public static class SceneManager {
        private static string activeScene = "";

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }

        /// <summary>
        /// Switches at once, removing the old roots during the call; Unity's LoadScene finishes
        /// loading in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) {
            foreach (GameObject root in Engine.roots.ToArray()) root.Remove();
            activeScene = sceneName;
        }
    }
}
