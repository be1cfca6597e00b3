// Stand-in for part of the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform) with Unity's lifecycle rules; the player loop that drives it is in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }

    public partial class Object
    {
        internal bool destroyed;
        private string objName;
        public virtual string name { get { return objName; } set { objName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object o) { return o is Object u ? this == u : (o == null && destroyed); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Scene.Instantiate(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Scene.Instantiate(original, go => { go.transform.position = position; go.transform.rotation = rotation; });
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static void Destroy(Object obj) { Scene.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Scene.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Scene.DestroyNow(obj); }
        /// <summary>
        /// Here the root of the object's hierarchy is marked, whereas Unity accepts only root
        /// objects, or components on them, and warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }
        public static Object FindObjectOfType(Type type) { return Scene.FindAll(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            // Unity returns an array of the asked type, so "as T[]" works on the result.
            Object[] found = Scene.FindAll(type).ToArray();
            Array arr = Array.CreateInstance(type, found.Length);
            Array.Copy(found, arr, found.Length);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return Scene.FindAll(typeof(T)).Cast<T>().ToArray(); }
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool inScene;
        internal bool dontDestroy;
        internal Func<GameObject> builder;
        /// <summary>
        /// In Unity a tag must be defined in the project's tag list, and using an undefined one is
        /// reported as an error; here the field takes any string, and CompareTag and
        /// FindGameObjectsWithTag only compare text.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Scene.Register(this);
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Scene.ActivationChanged(this, was);
        }

        public bool CompareTag(string t) { return tag == t; }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t)
            {
                if (transform != null)
                {
                    t.CopyFrom(transform);
                    components.Remove(transform);
                }
                transform = t;
                components.Insert(0, c);
            }
            else components.Add(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && transform is RectTransform) return transform;
            // Adding a Transform here swaps in a new one through Attach, copying position,
            // rotation, scale and hierarchy, whereas Unity refuses a second Transform with an
            // error.
            Component c = Attach((Component)Activator.CreateInstance(type));
            Scene.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject go in child.gameObject.Subtree()) yield return go;
        }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(typeof(T))).Cast<T>().ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public static GameObject Find(string name) { return Scene.Find(name); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Scene.objects.Where(g => g.tag == tag && g.activeInHierarchy && !g.destroyed).ToArray();
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.tag == t; }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public partial class Behaviour : Component
    {
        private bool enabledValue = true;
        internal bool awoken, started;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (awoken && gameObject.activeInHierarchy && !destroyed) Scene.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive GameObject and logs an error; this
        /// stub starts it regardless of activity.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            coroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { coroutines.RemoveAll(c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { coroutines.Remove(routine); }
        public void StopAllCoroutines() { coroutines.Clear(); }

        public void Invoke(string methodName, float time) { Scene.invokes.Add(new Scene.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = -1f }); }
        /// <summary>
        /// Unity throws for a repeat rate at or below 0.00001; this stub accepts any rate,
        /// including zero or negative.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scene.invokes.Add(new Scene.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate }); }
        public void CancelInvoke() { Scene.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Scene.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking(string methodName) { return Scene.invokes.Any(i => i.owner == this && i.method == methodName); }

    }

    public partial class YieldInstruction { }

    public partial class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private object waitingFor;
        private float resumeAt;
        internal int lastFrame = -1;

        internal bool Ready
        {
            get
            {
                if (waitingFor is WaitForSeconds) return Time.time + Scene.TimeEpsilon >= resumeAt;
                if (waitingFor is Coroutine c) return c.done || !c.owner.coroutines.Contains(c);
                // Any other yielded object is ready at the next check here, whereas Unity times
                // its own instructions, such as end of frame or fixed update, by their kind.
                return true;
            }
        }

        internal void Advance()
        {
            lastFrame = Time.frameCount;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            waitingFor = routine.Current;
            if (waitingFor is IEnumerator nested) waitingFor = owner.StartCoroutine(nested);
            if (waitingFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
        }
    }

    public partial class Transform : Component, IEnumerable
    {
        private Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            localPositionValue = t.localPositionValue; localRotationValue = t.localRotationValue; localScaleValue = t.localScaleValue;
            parentValue = t.parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(t)] = this;
            children.AddRange(t.children);
            foreach (Transform c in children) c.parentValue = this;
        }

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
        public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentValue == null ? q : parentValue.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            Vector3 r = Quaternion.Inverse(localRotationValue) * (q - localPositionValue);
            return new Vector3(r.x / localScaleValue.x, r.y / localScaleValue.y, r.z / localScaleValue.z);
        }

        public void Translate(Vector3 v) { position += rotation * v; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 euler) { localRotationValue = localRotationValue * Quaternion.Euler(euler); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScaleValue = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Scene.ActivationChanged(gameObject, was);
        }

        public void SetAsFirstSibling()
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(0, this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

    }
}
