// Stand-in for part of the Unity engine: Time, Application, Screen, SystemInfo, QualitySettings, Debug,
// Resources/TextAsset and Input (whose state the host sets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static double timeSum, unscaledSum, fixedTimeSum;
        public static float time { get { return (float)timeSum; } }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Just the current deltaTime here, unlike Unity, which smooths it over several frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>Unscaled frame time summed over the host's steps (no wall clock).</summary>
        public static float realtimeSinceStartup { get { return (float)unscaledSum; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public static partial class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>Carried out once the frame after this request has run (see EngineHost.Step).</summary>
        public static void LoadLevel(string name)
        {
            Scene.pendingLevel = name;
            Scene.pendingLevelFrame = Time.frameCount;
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in Scene.Behaviours().ToList()) if (b.awoken) Scene.Call(b, "OnApplicationQuit");
            EngineHost.QuitRequested = true;
        }
    }

    public static partial class Screen
    {
        public static int width { get { return EngineHost.ScreenWidth; } }
        public static int height { get { return EngineHost.ScreenHeight; } }
        public static float dpi { get; set; } = 96f;
    }

    public static partial class SystemInfo
    {
        public static string deviceModel { get { return Environment.OSVersion.Platform + " " + (Environment.Is64BitOperatingSystem ? "x64" : "x86"); } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string graphicsDeviceName { get { return "Stand-in renderer"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        /// <summary>
        /// Fixed values from here to the end of the class: no graphics memory, render targets or
        /// features are reported, unlike Unity, which queries the device.
        /// </summary>
        public static int graphicsMemorySize { get { return 0; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int supportedRenderTargetCount { get { return 0; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsInstancing { get { return false; } }
        public static bool supportsRenderTextures { get { return false; } }
        public static bool supportsRenderToCubemap { get { return false; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsSparseTextures { get { return false; } }
        public static bool supportsStencil { get { return false; } }
        public static bool supportsVertexPrograms { get { return false; } }
    }

    public static partial class QualitySettings
    {
        private static int level = 5;
        public static int pixelLightCount { get; set; } = 4;
        public static int GetQualityLevel() { return level; }
        /// <summary>
        /// Only stores the index and ignores applyExpensiveChanges; unlike Unity, no setting of the
        /// level, such as pixelLightCount, changes.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public static partial class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public partial class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static partial class Resources
    {
        private static readonly string[] TextExtensions = { ".xml", ".txt", ".json" };

        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) : null;
            string ext = file == null ? null : Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".guiskin") return new GUISkin { name = Path.GetFileName(path) };
            if (ext != null && TextExtensions.Contains(ext)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            return EngineHost.AssetProvider?.Invoke(path);
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public enum KeyCode { None, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, PageUp, PageDown, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static partial class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        private static readonly HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly bool[] mouse = new bool[3], lastMouse = new bool[3];
        private static Touch[] touches = new Touch[0];

        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static void SetAxis(string name, float v) { axes[name] = v; }
        public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
        public static void SetMousePosition(Vector3 p) { mousePosition = p; }
        public static void SetMouseButton(int b, bool down) { mouse[b] = down; }
        public static void SetTouches(params Touch[] t) { touches = t; }
        public static void SetAcceleration(Vector3 a) { acceleration = a; }

        /// <summary>
        /// An unknown key name gives KeyCode.None, so the string overloads return false, where
        /// Unity throws an ArgumentException.
        /// </summary>
        private static KeyCode Parse(string name) { return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
        /// <summary>
        /// An axis or button never set reads as 0 or up, where Unity throws for one missing from
        /// its input settings; axis values come back exactly as set, without Unity's smoothing.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static bool GetButtonDown(string name) { return buttons.Contains(name) && !lastButtons.Contains(name); }
        public static bool GetMouseButton(int b) { return mouse[b]; }
        public static bool GetMouseButtonDown(int b) { return mouse[b] && !lastMouse[b]; }
        public static bool GetMouseButtonUp(int b) { return !mouse[b] && lastMouse[b]; }
        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void EndFrame()
        {
            lastKeys.Clear(); lastKeys.UnionWith(keys);
            lastButtons.Clear(); lastButtons.UnionWith(buttons);
            Array.Copy(mouse, lastMouse, 3);
        }

        internal static void Reset()
        {
            keys.Clear(); buttons.Clear(); axes.Clear();
            Array.Clear(mouse, 0, 3);
            touches = new Touch[0];
            mousePosition = acceleration = Vector3.zero;
            EndFrame();
        }
    }
}
