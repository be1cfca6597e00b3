// Stand-in for part of the Unity engine: the scene, the player loop and level loading. EngineHost is the
// host-facing side (only in this stand-in) that Unity's editor/player would otherwise provide.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public sealed partial class GuiButton
        {
            public string Text;
            public Rect ScreenRect;
        }

        public static Action<string> SceneBuilder;
        public static Func<string, Object> AssetProvider;
        public static float FrameTime = 0.02f;
        public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");
        public static int ScreenWidth = 1280, ScreenHeight = 720;
        public static List<GuiButton> LastGuiButtons = new List<GuiButton>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;
        public static IEnumerable<GameObject> SceneObjects { get { return Scene.objects.ToList(); } }

        public static GameObject MakePrefab(Func<GameObject> build)
        {
            Scene.prefabDepth++;
            GameObject go;
            try { go = build(); }
            finally { Scene.prefabDepth--; }
            go.builder = build;
            return go;
        }

        public static void LoadLevel(string name)
        {
            Scene.pendingLevel = null;
            foreach (GameObject go in Scene.objects.Where(g => !g.transform.root.gameObject.dontDestroy && g.transform.parent == null).ToList())
                Scene.DestroyNow(go);
            Application.loadedLevelName = name;
            Scene.Deferred(() => SceneBuilder?.Invoke(name));
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledSum += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.timeSum += Time.deltaTime;

            Scene.RunStarts();
            // As in Unity: as many fixed steps as fit into the game time gone by (none while paused), each with
            // deltaTime = fixedDeltaTime.
            float frameDelta = Time.deltaTime;
            while (Time.fixedTimeSum + Time.fixedDeltaTime <= Time.timeSum + Scene.TimeEpsilon)
            {
                Time.fixedTimeSum += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Scene.CallAll("FixedUpdate");
                Scene.RunStarts();
            }
            Time.deltaTime = frameDelta;
            Scene.CallAll("Update");
            foreach (Coroutine c in Scene.Behaviours().SelectMany(b => b.coroutines).ToList())
                if (!c.done && c.lastFrame != Time.frameCount && c.owner.coroutines.Contains(c) && c.Ready) c.Advance();
            foreach (Scene.Invocation inv in Scene.invokes.ToList())
            {
                if (inv.at > Time.time + Scene.TimeEpsilon || !Scene.invokes.Contains(inv)) continue;
                if (inv.repeat < 0f) Scene.invokes.Remove(inv); else inv.at += inv.repeat;
                if (!inv.owner.destroyed) Scene.Call(inv.owner, inv.method);
            }
            Scene.CallAll("LateUpdate");

            LastGuiButtons.Clear();
            foreach (MonoBehaviour b in Scene.Behaviours().ToList())
            {
                if (!b.started || !b.isActiveAndEnabled || b.destroyed || Scene.Method(b.GetType(), "OnGUI") == null) continue;
                GUI.BeginPass();
                // Each behaviour's OnGUI runs once per frame here, whereas Unity calls it several
                // times a frame, once per GUI event such as layout and repaint.
                Scene.Call(b, "OnGUI");
            }
            GUI.click = null;
            // A button keeps the hot control from the click until the mouse button is released, as in Unity.
            if (!Input.GetMouseButton(0)) GUIUtility.hotControl = 0;

            foreach (var d in Scene.pendingDestroys.ToList())
                if (d.Value <= Time.time + Scene.TimeEpsilon) { Scene.pendingDestroys.Remove(d.Key); Scene.DestroyNow(d.Key); }
            if (Scene.pendingLevel != null && Time.frameCount > Scene.pendingLevelFrame) LoadLevel(Scene.pendingLevel);
            Input.EndFrame();
        }

        public static void Click(float x, float y) { GUI.click = new Vector2(x, y); }

        public static void EnterTrigger(Collider trigger, Collider other)
        {
            foreach (MonoBehaviour b in trigger.gameObject.GetComponents<MonoBehaviour>())
                if (b.enabled) Scene.Call(b, "OnTriggerEnter", other);
        }

        public static void Reset()
        {
            foreach (GameObject go in Scene.objects.ToList()) go.destroyed = true;
            Scene.objects.Clear();
            Scene.invokes.Clear();
            Scene.pendingDestroys.Clear();
            Scene.pendingLevel = null;
            Scene.pendingWake.Clear();
            Input.Reset();
            Time.timeSum = Time.unscaledSum = Time.fixedTimeSum = 0.0;
            Time.deltaTime = 0f;
            Time.fixedDeltaTime = 0.02f;
            Application.loadedLevelName = "";
            Time.frameCount = 0;
            Time.timeScale = 1f;
            GUI.matrix = Matrix4x4.identity;
            GUI.click = null;
            LastGuiButtons.Clear();
            QuitRequested = false;
        }
    }

    internal static class Scene
    {
        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, repeat;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<Object, float> pendingDestroys = new Dictionary<Object, float>();
        internal static string pendingLevel;
        internal static int pendingLevelFrame;
        internal static int prefabDepth, deferDepth;
        /// <summary>Slack for float rounding when comparing due times with Time.time.</summary>
        internal const float TimeEpsilon = 1e-4f;
        internal static readonly List<Behaviour> pendingWake = new List<Behaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go)
        {
            if (prefabDepth > 0) return;
            go.inScene = true;
            objects.Add(go);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject)) return objects.Where(g => g.activeInHierarchy && !g.destroyed).ToList();
            return objects.Where(g => g.activeInHierarchy && !g.destroyed).SelectMany(g => g.GetComponents(type)).ToList();
        }

        internal static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy || go.destroyed) continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
                if (i < 0 && (!path.StartsWith("/") || t == null)) return go;
            }
            return null;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            methods[(type, name)] = m;
            return m;
        }

        internal static void Call(Behaviour b, string name, params object[] args)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
                if (r is System.Collections.IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void CallAll(string name)
        {
            foreach (MonoBehaviour b in Behaviours().ToList())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, name);
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour b in Behaviours().ToList())
                if (b.awoken && !b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
        }

        /// <summary>Runs build with Awake/OnEnable held back, then wakes the components it added (as a scene load does).</summary>
        internal static void Deferred(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth > 0) return;
            List<Behaviour> wake = pendingWake.ToList();
            pendingWake.Clear();
            foreach (Behaviour b in wake)
                if (!b.destroyed && !b.awoken && b.gameObject.activeInHierarchy) Wake(b);
        }

        private static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (!c.gameObject.inScene || !(c is Behaviour b)) return;
            if (deferDepth > 0) pendingWake.Add(b);
            else if (c.gameObject.activeInHierarchy) Wake(b);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || !go.inScene) return;
            foreach (GameObject g in go.Subtree().ToList())
            {
                bool inTree = true;
                for (Transform t = g.transform; t != go.transform.parent; t = t.parent) inTree &= t.gameObject.activeSelf || t == go.transform;
                if (!inTree) continue;
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
                    if (b.destroyed || pendingWake.Contains(b)) continue;
                    else if (now) Wake(b);
                    else
                    {
                        if (b is MonoBehaviour mb) mb.coroutines.Clear();
                        if (b.awoken && b.enabled) Call(b, "OnDisable");
                    }
            }
        }

        internal static Object Instantiate(Object original, Action<GameObject> place)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only objects made with MakePrefab can be cloned, and the copy is rebuilt by running
            // the builder again. Changes made to the original after it was built are therefore not
            // carried over, whereas Unity's Instantiate clones any object with its current state.
            if (src == null || src.builder == null) throw new NotSupportedException("Instantiate needs a prefab made with EngineHost.MakePrefab: " + original);
            GameObject copy = null;
            Deferred(() =>
            {
                copy = src.builder();
                copy.builder = src.builder;
                copy.name = src.name + "(Clone)";
                place?.Invoke(copy);
            });
            return original is Component ? copy.GetComponent(original.GetType()) : (Object)copy;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            pendingDestroys[obj] = Time.time + t;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c, active);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component comp)
            {
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken)
            {
                if (active && b.enabled) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb)
            {
                mb.coroutines.Clear();
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
        }
    }
}
