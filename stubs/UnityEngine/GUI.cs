// Stand-in for the Unity engine (IMGUI - GUI, GUISkin, GUIStyle, Event), not the engine.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public int button { get; set; }
        public EventModifiers modifiers { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public Vector2 delta { get; set; }
        internal Vector2 screenMouse;
        /// <summary>GUI coordinates (y down), relative to the current scroll view as in Unity.</summary>
        public Vector2 mousePosition { get => screenMouse - GUI.Offset; set => screenMouse = value + GUI.Offset; }
        public bool shift => (modifiers & EventModifiers.Shift) != 0;
        public bool control => (modifiers & EventModifiers.Control) != 0;
        public bool alt => (modifiers & EventModifiers.Alt) != 0;
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public void Use() { type = EventType.Used; }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = new Color(0f, 0f, 0f, 1f);
    }

    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    /// <summary>Stored only; nothing is measured or rendered.</summary>
    public sealed class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle;
            alignment = other.alignment; clipping = other.clipping;
            normal = new GUIStyleState { textColor = other.normal.textColor };
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }
        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public TextClipping clipping { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
    }

    /// <summary>IMGUI: controls react to Event.current; on Repaint they are recorded into Player.Drawn (on-screen rects).</summary>
    public static class GUI
    {
        struct Group { public Rect clip; public Vector2 offset; }
        static readonly List<Group> s_groups = new List<Group>();
        static readonly Rect s_all = new Rect(-1e9f, -1e9f, 2e9f, 2e9f);
        static GUISkin s_skin;
        internal static bool hasFocus, focusTaken, hasHot;
        internal static Rect focusRect, hotRect;

        public static GUISkin skin { get => s_skin ??= new GUISkin(); set => s_skin = value; }
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        internal static Vector2 Offset => s_groups.Count == 0 ? Vector2.zero : s_groups[s_groups.Count - 1].offset;
        static Rect Clip => s_groups.Count == 0 ? s_all : s_groups[s_groups.Count - 1].clip;

        internal static void BeginCall() => s_groups.Clear();
        internal static void Reset()
        {
            s_groups.Clear();
            hasFocus = focusTaken = hasHot = false;
            color = Color.white; enabled = true;
        }

        static Rect ToScreen(Rect r) { Vector2 o = Offset; return new Rect(r.x + o.x, r.y + o.y, r.width, r.height); }
        internal static Rect Intersect(Rect a, Rect b)
        {
            float x0 = Mathf.Max(a.x, b.x), y0 = Mathf.Max(a.y, b.y);
            return Rect.MinMaxRect(x0, y0, Mathf.Max(x0, Mathf.Min(a.xMax, b.xMax)), Mathf.Max(y0, Mathf.Min(a.yMax, b.yMax)));
        }
        static bool Hit(Event e, EventType type, Rect screen) => e.type == type && Clip.Contains(e.screenMouse) && screen.Contains(e.screenMouse);

        static void Record(string kind, string text, Rect screen, bool value)
        {
            Event e = Event.current;
            if (e == null || e.type != EventType.Repaint) return;
            Rect clip = Clip;
            bool visible = s_groups.Count == 0 || (screen.xMax > clip.x && screen.x < clip.xMax && screen.yMax > clip.y && screen.y < clip.yMax);
            Player.Drawn.Add(new Drawn { Kind = kind, Text = text ?? "", Rect = screen, Visible = visible, Value = value, Enabled = enabled, Clip = Intersect(screen, clip) });
        }

        public static void Label(Rect position, string text, GUIStyle style) => Record("label", text, ToScreen(position), false);
        public static void DrawTexture(Rect position, Texture image) => Record("texture", image?.name, ToScreen(position), false);
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => DrawTexture(position, image);
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) => DrawTexture(position, image);

        // Press on it makes it hot (used); release on it while hot clicks (used).
        static bool Clicked(string kind, Rect position, string text, bool value)
        {
            Rect s = ToScreen(position);
            Event e = Event.current;
            bool click = false;
            if (e != null && enabled)
            {
                // The hot control is remembered by its on-screen rect, so two controls at the same
                // rect share it; Unity tracks it by control ID through GUIUtility.hotControl.
                if (Hit(e, EventType.MouseDown, s)) { hasHot = true; hotRect = s; e.Use(); }
                else if (Hit(e, EventType.MouseUp, s) && hasHot && hotRect == s) { click = true; e.Use(); }
            }
            Record(kind, text, s, value);
            return click;
        }

        public static bool Button(Rect position, string text, GUIStyle style) => Clicked("button", position, text, false);
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => Clicked("toggle", position, text, value) ? !value : value;

        /// <summary>A press inside gives it the keyboard (remembered by its on-screen rect); typed characters append up to maxLength (negative = no limit), Backspace erases.</summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            text ??= "";
            Rect s = ToScreen(position);
            Event e = Event.current;
            if (e != null && enabled)
            {
                if (Hit(e, EventType.MouseDown, s)) { hasFocus = true; focusRect = s; focusTaken = true; e.Use(); }
                else if (e.type == EventType.KeyDown && hasFocus && focusRect == s)
                {
                    // Text is only appended at the end or cut from the end; there is no caret,
                    // selection, arrow keys or paste, as Unity's TextField has.
                    if (e.keyCode == KeyCode.Backspace || e.character == '\b')
                    {
                        if (text.Length > 0) text = text.Substring(0, text.Length - 1);
                        e.Use();
                    }
                    else if (e.character != '\0')
                    {
                        if (maxLength < 0 || text.Length < maxLength) text += e.character;
                        e.Use();
                    }
                }
            }
            Record("field", text, s, hasFocus && focusRect == s);
            return text;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            Rect s = ToScreen(position);
            Event e = Event.current;
            if (e != null && enabled)
            {
                bool down = Hit(e, EventType.MouseDown, s);
                if (down || (e.type == EventType.MouseDrag && hasHot && hotRect == s))
                {
                    if (down) { hasHot = true; hotRect = s; }
                    value = leftValue + Mathf.Clamp01((e.screenMouse.x - s.x) / s.width) * (rightValue - leftValue);
                    e.Use();
                }
            }
            Record("slider", value.ToString("0.###", CultureInfo.InvariantCulture), s, false);
            return value;
        }

        /// <summary>Controls up to EndScrollView sit at position − scroll on screen and only get mouse events inside position.</summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Rect s = ToScreen(position);
            s_groups.Add(new Group
            {
                clip = Intersect(Clip, s),
                offset = new Vector2(s.x - scrollPosition.x, s.y - scrollPosition.y),
            });
            // The scroll position is returned unchanged: no scrollbars are drawn, and the wheel
            // and viewRect are ignored, whereas Unity's scroll view changes the position from its
            // scrollbars and the wheel.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            if (s_groups.Count > 0) s_groups.RemoveAt(s_groups.Count - 1);
        }
    }
}
