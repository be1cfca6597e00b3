// Stand-in for part of the Unity engine: immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent).
// Nothing is drawn; GUI.Button answers the host's click (EngineHost.Click) mapped through GUI.matrix and
// records every button it was asked for in EngineHost.LastGuiButtons.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public partial class GUIContent
    {
        public string text;
        public Texture image;
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
    }

    public partial class GUIStyleState
    {
        public Texture2D background;
    }

    public partial class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background };
            hover = new GUIStyleState { background = other.hover.background };
            active = new GUIStyleState { background = other.active.background };
        }
    }

    public partial class GUISkin : Object
    {
        public GUIStyle button = new GUIStyle();
    }

    public static partial class GUIUtility
    {
        /// <summary>The control holding the mouse; clicks here are instantaneous, so none holds it between passes.</summary>
        public static int hotControl { get; set; }
    }

    public static partial class GUI
    {
        public delegate void WindowFunction(int id);

        internal static Vector2? click;
        private static readonly GUISkin defaultSkin = new GUISkin { name = "DefaultSkin" };
        private static GUISkin skinValue = defaultSkin;
        private static readonly Stack<Rect> groups = new Stack<Rect>();
        internal static float layoutY;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static GUISkin skin { get { return skinValue; } set { skinValue = value ?? defaultSkin; } }

        internal static void BeginPass()
        {
            matrix = Matrix4x4.identity;
            skinValue = defaultSkin;
            groups.Clear();
        }

        private static Vector2 Offset { get { return groups.Count == 0 ? Vector2.zero : groups.Peek().position; } }

        public static void BeginGroup(Rect position)
        {
            Vector2 o = Offset;
            groups.Push(new Rect(o.x + position.x, o.y + position.y, position.width, position.height));
        }
        public static void EndGroup() { groups.Pop(); }

        /// <summary>
        /// The title is ignored and no window is drawn, and unlike Unity's modal window, controls
        /// outside it still get clicks; GUILayout rows inside start at y 20.
        /// </summary>
        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text)
        {
            BeginGroup(clientRect);
            layoutY = 20f;
            func(id);
            EndGroup();
            return clientRect;
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            // Nothing is rendered by the stand-in.
        }

        /// <summary>The host's click of this pass in the rect's own coordinates, if it falls inside (the first such control takes it).</summary>
        internal static Vector2? ClickIn(Rect r)
        {
            Vector2 o = Offset;
            Rect local = new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
            if (click == null) return null;
            Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(click.Value.x, click.Value.y, 0f));
            if (!local.Contains(p)) return null;
            click = null;
            return new Vector2(p.x - local.x, p.y - local.y);
        }

        internal static bool Hit(Rect r, string text)
        {
            Vector2 o = Offset;
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + o.x, r.y + o.y, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.xMax + o.x, r.yMax + o.y, 0f));
            EngineHost.LastGuiButtons.Add(new EngineHost.GuiButton { Text = text, ScreenRect = new Rect(a.x, a.y, b.x - a.x, b.y - a.y) });
            if (ClickIn(r) == null) return false;
            // Unity's button sets hotControl to its own control ID on mouse down and back to 0 on
            // release, returning true only then; here a single click sets 1 and returns true in
            // the same pass.
            GUIUtility.hotControl = 1;
            return true;
        }

        public static void Label(Rect position, string text)
        {
            // Nothing is drawn by the stand-in.
        }

        public static bool Button(Rect position, string text) { return Hit(position, text); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Hit(position, content.text); }
    }

    public sealed partial class GUILayoutOption
    {
        internal float width = -1f, height = -1f;
    }

    /// <summary>Lays controls out top to bottom inside the current window.</summary>
    public static partial class GUILayout
    {
        private const float DefaultHeight = 20f, DefaultWidth = 200f, Spacing = 4f;

        public static GUILayoutOption Width(float w) { return new GUILayoutOption { width = w }; }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption { height = h }; }

        private static Rect Next(GUILayoutOption[] options)
        {
            float w = DefaultWidth, h = DefaultHeight;
            foreach (GUILayoutOption o in options)
            {
                if (o.width >= 0f) w = o.width;
                if (o.height >= 0f) h = o.height;
            }
            Rect r = new Rect(0f, GUI.layoutY, w, h);
            GUI.layoutY += h + Spacing;
            return r;
        }

        public static void Label(string text, params GUILayoutOption[] options) { Next(options); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Hit(Next(options), text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Hit(Next(options), text) ? !value : value; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            Rect r = Next(options);
            Vector2? p = GUI.ClickIn(r);
            // Unity's slider also follows a drag; here only a click counts, mapped linearly over
            // the whole width, so a click at x 50 in a 200-wide rect on 0 to 1 gives 0.25.
            if (p != null) value = leftValue + (rightValue - leftValue) * p.Value.x / r.width;
            return value;
        }
    }
}
