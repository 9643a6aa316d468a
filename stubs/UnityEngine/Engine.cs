// Stand-in for Unity's engine core (UnityEngine): objects, components, the MonoBehaviour lifecycle,
// coroutines and transforms. Engine.RunFrame, which is not Unity's, takes the player loop's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        /// <summary>
        /// worldPositionStays is ignored: local scale, position and size are copied as they are,
        /// which Unity does only when it is false.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays) {
            GameObject copy = original.Copy(parent, original.name + "(Clone)");
            copy.Awaken();
            return copy;
        }

        public static void Destroy(Object obj) {
            // Only a GameObject can be destroyed in this stub, since a Component fails the cast;
            // Unity removes just the component.
            Engine.destroyQueue.Add((GameObject)obj);
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name) {
            this.name = name;
            // Every object gets a RectTransform in this stub, whereas Unity gives a new GameObject
            // a plain Transform.
            components.Add(new RectTransform { gameObject = this });
            Engine.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            if (active == value) return;
            if (!value) foreach (MonoBehaviour behaviour in Behaviours(null)) behaviour.StopAllCoroutines();
            active = value;
            // Only Awake is called on behaviours that become active; Unity also sends OnEnable and
            // OnDisable, which this stub never calls.
            Awaken();
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Awaken();
            return component;
        }

        public T GetComponent<T>() {
            foreach (Component component in components) if (component is T found) return found;
            return default(T);
        }

        public T GetComponentInChildren<T>() {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children) {
                if (found != null) break;
                if (child.gameObject.active) found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>The behaviours of this object and its children that are active below it.</summary>
        internal List<MonoBehaviour> Behaviours(List<MonoBehaviour> list) {
            list = list ?? new List<MonoBehaviour>();
            if (!active) return list;
            foreach (Component component in components) if (component is MonoBehaviour behaviour) list.Add(behaviour);
            foreach (Transform child in transform.children) child.gameObject.Behaviours(list);
            return list;
        }

        internal void Awaken() {
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour behaviour in Behaviours(null)) {
                if (!behaviour.awoken) {
                    behaviour.awoken = true;
                    behaviour.Call("Awake");
                }
            }
        }

        internal GameObject Copy(Transform parent, string copyName) {
            GameObject copy = new GameObject(copyName);
            copy.active = active;
            copy.transform.parent = parent;
            RectTransform from = (RectTransform)transform, to = (RectTransform)copy.transform;
            to.localScale = from.localScale;
            to.localPosition = from.localPosition;
            to.sizeDelta = from.sizeDelta;
            foreach (Component component in components) {
                if (!(component is Transform)) copy.components.Add(component.CopyTo(copy));
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform, child.gameObject.name);
            return copy;
        }

        internal void Remove() {
            if (transform.parent != null) transform.parent.children.Remove(transform); else Engine.roots.Remove(this);
            MarkDestroyed();
        }

        private void MarkDestroyed() {
            destroyed = true;
            foreach (Component component in components) component.destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() {
            return gameObject.GetComponentInChildren<T>();
        }

        /// <summary>A copy for Instantiate: each UnityEvent gets its own list of listeners.</summary>
        internal Component CopyTo(GameObject owner) {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is MonoBehaviour behaviour) {
                behaviour.awoken = behaviour.started = false;
                behaviour.routines = new List<Routine>();
            }
            for (Type type = GetType(); type != null; type = type.BaseType) {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (field.GetValue(copy) is UnityEventBase unityEvent) field.SetValue(copy, unityEvent.Copy());
                }
            }
            return copy;
        }
    }

    public class MonoBehaviour : Component {
        internal bool awoken, started;
        internal List<Routine> routines = new List<Routine>();

        /// <summary>Calls a message method by name, as Unity does, when the script has one.</summary>
        internal object Call(string method) {
            MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null) return null;
            try {
                return info.Invoke(this, null);
            } catch (TargetInvocationException e) {
                // An exception from a message leaves RunFrame and stops the frame; Unity logs it
                // and goes on with the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal bool live { get { return !destroyed && gameObject.activeInHierarchy; } }

        public void StartCoroutine(IEnumerator routine) {
            Run(new Routine { body = routine });
        }

        public void StartCoroutine(string methodName) {
            Run(new Routine { body = (IEnumerator)Call(methodName), name = methodName });
        }

        public void StopCoroutine(string methodName) {
            routines.RemoveAll(routine => routine.name == methodName);
        }

        public void StopAllCoroutines() {
            routines.Clear();
        }

        /// <summary>Like Unity, runs the routine at once up to its first yield.</summary>
        private void Run(Routine routine) {
            routines.Add(routine);
            routine.Step(this);
        }

        internal void StepCoroutines() {
            foreach (Routine routine in routines.ToArray()) {
                if (routines.Contains(routine) && routine.frame < Engine.frameCount && routine.wake <= Engine.time + 1e-6) routine.Step(this);
            }
        }

        public static void print(object message) {
            Debug.Log(message);
        }
    }

    internal class Routine {
        internal IEnumerator body;
        internal string name;
        internal double wake;
        internal int frame;

        internal void Step(MonoBehaviour owner) {
            frame = Engine.frameCount;
            if (!body.MoveNext()) {
                owner.routines.Remove(this);
                return;
            }
            // Only WaitForSeconds waits here; any other yielded value, such as WaitForEndOfFrame
            // or a nested coroutine, resumes on the next frame.
            wake = body.Current is WaitForSeconds wait ? Engine.time + wait.seconds : 0;
        }
    }

    public class Transform : Component, IEnumerable {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localPosition;

        public Transform parent {
            get { return _parent; }
            // Local values stay as they were on reparenting, whereas Unity's parent setter keeps
            // the world position, rotation and scale.
            set {
                if (_parent != null) _parent.children.Remove(this); else Engine.roots.Remove(gameObject);
                _parent = value;
                if (value != null) value.children.Add(this); else Engine.roots.Add(gameObject);
                gameObject.Awaken();
            }
        }

        public IEnumerator GetEnumerator() {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform {
        private Vector2 _sizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta {
            get { return _sizeDelta; }
            set {
                if (value == _sizeDelta) return;
                _sizeDelta = value;
                foreach (Component component in gameObject.components.ToArray()) {
                    if (component is MonoBehaviour behaviour) behaviour.Call("OnRectTransformDimensionsChange");
                }
            }
        }
    }

    /// <summary>
    /// Not Unity's: the player loop, one frame at a time. A frame advances game time, then runs the
    /// pending Starts, the Updates, the tweens that listen to it, the coroutines and the destroys.
    /// </summary>
    public static class Engine {
        public static double time;
        public static float deltaTime;
        public static int frameCount;
        public static event Action frame;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();

        public static void RunFrame(float seconds) {
            time += seconds;
            deltaTime = seconds;
            frameCount++;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray()) root.Behaviours(behaviours);
            foreach (MonoBehaviour behaviour in behaviours) {
                if (!behaviour.started && behaviour.live) {
                    behaviour.started = true;
                    // A Start that returns IEnumerator is only called and its result dropped,
                    // whereas Unity would run it as a coroutine.
                    behaviour.Call("Start");
                }
            }
            // Only Start and Update run each frame; LateUpdate, FixedUpdate and OnDestroy are
            // never called in this stub.
            foreach (MonoBehaviour behaviour in behaviours) if (behaviour.started && behaviour.live) behaviour.Call("Update");
            if (frame != null) frame();
            foreach (MonoBehaviour behaviour in behaviours) if (behaviour.live) behaviour.StepCoroutines();
            foreach (GameObject gameObject in destroyQueue.ToArray()) gameObject.Remove();
            destroyQueue.Clear();
        }
    }
}
