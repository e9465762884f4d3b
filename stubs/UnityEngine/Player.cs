// Stand-in for the Unity engine (the player loop - frames, input, coroutines, the drawn screen), not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>One record of the last Repaint. Kind: label, button, toggle, field, slider, texture.</summary>
    public sealed class Drawn
    {
        public string Kind;
        /// <summary>Label/button/toggle text, a field's text, a slider's value ("0.###"), a texture's name.</summary>
        public string Text;
        /// <summary>On-screen GUI rect (y down).</summary>
        public Rect Rect;
        /// <summary>False when wholly outside the enclosing scroll view.</summary>
        public bool Visible;
        /// <summary>A toggle's value; for a field, whether it has the keyboard.</summary>
        public bool Value;
        /// <summary>GUI.enabled when drawn.</summary>
        public bool Enabled;
        internal Rect Clip;

        public override string ToString()
        {
            string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
            return Kind + " [" + F(Rect.x) + "," + F(Rect.y) + "," + F(Rect.width) + "," + F(Rect.height) + "] "
                + (Kind == "toggle" ? (Value ? "[x] " : "[ ] ") : "") + Text;
        }
    }

    // Finds Unity's messages (Awake, OnEnable, Update, OnGUI...) by name, any access, parameterless, up the type hierarchy.
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return s_cache[(type, name)] = m;
        }

        internal static void Call(Behaviour b, string name) => Invoke(b, Find(b.GetType(), name));

        internal static void Invoke(Behaviour b, MethodInfo m)
        {
            if (m == null) return;
            try { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception ex) { Player.Log(ex); }
        }
    }

    /// <summary>Stand-in only: plays the engine's part - frames, input, coroutines - and keeps what was drawn.</summary>
    public static class Player
    {
        /// <summary>What the last Repaint drew, in draw order.</summary>
        public static readonly List<Drawn> Drawn = new List<Drawn>();
        /// <summary>Exceptions thrown by engine-called code (messages, coroutines); Unity logs them and goes on. Also written to stderr.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        static readonly List<Event> s_queue = new List<Event>();
        static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        static readonly List<Coroutine> s_routines = new List<Coroutine>();
        static Vector2 s_pointer;

        internal static void Log(Exception ex)
        {
            Errors.Add(ex);
            Console.Error.WriteLine("[Player] " + ex);
        }

        /// <summary>One frame: Time, keys, Update, coroutines, each queued GUI event, then one recorded Repaint.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            Input.down.Clear();
            Input.down.UnionWith(s_pressed);
            s_pressed.Clear();
            Vector2 at = s_pointer;
            foreach (Event q in s_queue) if (q.isMouse) { at = q.screenMouse; break; }
            SetMouse(at);

            foreach (var t in Targets("Update")) if (Ready(t.Key)) Lifecycle.Invoke(t.Key, t.Value);

            foreach (Coroutine c in s_routines.ToArray()) if (!c.done && c.startFrame != Time.frameCount) Step(c);
            s_routines.RemoveAll(c => c.done);

            Event[] events = s_queue.ToArray();
            s_queue.Clear();
            foreach (Event e in events)
            {
                EventType type = e.type;
                if (e.isMouse) { s_pointer = e.screenMouse; SetMouse(s_pointer); }
                GUI.focusTaken = false;
                Deliver(e);
                if (type == EventType.MouseDown && !GUI.focusTaken) GUI.hasFocus = false;
                if (type == EventType.MouseUp) GUI.hasHot = false;
            }
            Drawn.Clear();
            Deliver(new Event { type = EventType.Repaint, screenMouse = s_pointer });
            Event.current = null;
            Input.down.Clear();
        }

        static void SetMouse(Vector2 gui) => Input.mousePosition = new Vector3(gui.x, Screen.height - gui.y, 0f);
        static bool Ready(Behaviour b) => Object.Alive(b) && b.enabled && b.gameObject.activeInHierarchy;

        // Enabled behaviours of active scene objects that have the message, snapshotted before any is called.
        static List<KeyValuePair<Behaviour, MethodInfo>> Targets(string message)
        {
            var list = new List<KeyValuePair<Behaviour, MethodInfo>>();
            foreach (GameObject g in GameObject.live)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.comps)
                {
                    if (!(c is Behaviour b) || !b.enabled) continue;
                    MethodInfo m = Lifecycle.Find(b.GetType(), message);
                    if (m != null) list.Add(new KeyValuePair<Behaviour, MethodInfo>(b, m));
                }
            }
            return list;
        }

        static void Deliver(Event e)
        {
            Event.current = e;
            foreach (var t in Targets("OnGUI"))
            {
                if (!Ready(t.Key)) continue;
                Event.current = e;
                GUI.BeginCall();
                Lifecycle.Invoke(t.Key, t.Value);
            }
            GUI.BeginCall();
        }

        // ---- coroutines ----
        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, startFrame = Time.frameCount };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) s_routines.Add(c);
            return c;
        }

        // Runs the coroutine until it waits: null (next frame), WaitForSecondsRealtime, a Coroutine, or ends; an IEnumerator runs as a sub-coroutine.
        static void Step(Coroutine c)
        {
            while (true)
            {
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
                if (c.waitFor != null) { if (!c.waitFor.done) return; c.waitFor = null; }
                if (c.timed) { if (Time.realtimeSinceStartup < c.until) return; c.timed = false; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Log(ex); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSecondsRealtime w: c.timed = true; c.until = Time.realtimeSinceStartup + w.waitTime; return;
                    case Coroutine k: c.waitFor = k; continue;
                    case IEnumerator sub: c.stack.Push(sub); continue;
                    default: return;
                }
            }
        }

        internal static void DropInactiveRoutines()
        {
            foreach (Coroutine c in s_routines)
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        // ---- input, queued for the next Frame (points are GUI coordinates: y down from the top) ----
        static void Queue(EventType type, Vector2 at, int button = 0, EventModifiers mods = EventModifiers.None, Vector2 delta = default) =>
            s_queue.Add(new Event { type = type, screenMouse = at, button = button, modifiers = mods, delta = delta });

        /// <summary>The key is down (GetKeyDown/GetKey) for the next frame, and a KeyDown event is delivered.</summary>
        public static void Press(KeyCode key, EventModifiers mods = EventModifiers.None)
        {
            s_pressed.Add(key);
            s_queue.Add(new Event { type = EventType.KeyDown, keyCode = key, modifiers = mods, screenMouse = s_pointer });
        }
        /// <summary>GetKey stays true until Release (GetKeyDown on the next frame); no GUI event.</summary>
        public static void Hold(KeyCode key) { if (Input.held.Add(key)) s_pressed.Add(key); }
        public static void Release(KeyCode key) => Input.held.Remove(key);

        public static void Click(float x, float y, int button = 0, EventModifiers mods = EventModifiers.None)
        {
            Queue(EventType.MouseDown, new Vector2(x, y), button, mods);
            Queue(EventType.MouseUp, new Vector2(x, y), button, mods);
        }
        /// <summary>MouseDown at from, steps MouseDrag events along the line (with delta), MouseUp at to.</summary>
        public static void Drag(Vector2 from, Vector2 to, int button = 0, EventModifiers mods = EventModifiers.None, int steps = 4)
        {
            Queue(EventType.MouseDown, from, button, mods);
            steps = Math.Max(1, steps);
            Vector2 d = (to - from) / steps;
            for (int i = 1; i <= steps; i++) Queue(EventType.MouseDrag, from + d * i, button, mods, d);
            Queue(EventType.MouseUp, to, button, mods);
        }
        /// <summary>Moves the pointer (next frame's Input.mousePosition and Repaint position); no event.</summary>
        public static void MoveMouse(float x, float y) => s_pointer = new Vector2(x, y);
        /// <summary>One KeyDown event per char (character = c; '\b' has keyCode Backspace).</summary>
        public static void Type(string text)
        {
            foreach (char ch in text)
                s_queue.Add(new Event { type = EventType.KeyDown, character = ch, keyCode = ch == '\b' ? KeyCode.Backspace : KeyCode.None, screenMouse = s_pointer });
        }

        /// <summary>The nth visible record (any kind) whose text equals text in the last Repaint, or null.</summary>
        public static Drawn Find(string text, int nth = 0) => Nth(text, nth, false);

        /// <summary>Queues a click at the centre (of the visible part) of the nth visible button/toggle/field/label with that text; false if none.</summary>
        public static bool Click(string text, int nth = 0)
        {
            Drawn d = Nth(text, nth, true);
            if (d == null) return false;
            Vector2 c = d.Clip.center;
            Click(c.x, c.y);
            return true;
        }

        static Drawn Nth(string text, int nth, bool controls)
        {
            foreach (Drawn d in Drawn)
            {
                if (!d.Visible || d.Text != text) continue;
                if (controls && d.Kind != "button" && d.Kind != "toggle" && d.Kind != "field" && d.Kind != "label") continue;
                if (nth-- == 0) return d;
            }
            return null;
        }

        /// <summary>One line per visible record of the last Repaint: "kind [x,y,w,h] text" (toggle: "[x] text" / "[ ] text").</summary>
        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (Drawn d in Drawn) if (d.Visible) sb.Append(d).Append('\n');
            return sb.ToString();
        }

        /// <summary>Back to a fresh engine: scene emptied (no OnDisable), coroutines, input, focus, Drawn, Errors, Resources, Time, Screen, Cursor, EventSystem.current, Event.current, GUI.color/enabled.</summary>
        public static void Reset()
        {
            foreach (GameObject g in GameObject.live.ToArray()) if (!g.destroyed) g.Kill(false);
            GameObject.live.Clear();
            s_routines.Clear(); s_queue.Clear(); s_pressed.Clear();
            Input.down.Clear(); Input.held.Clear(); Input.mousePosition = Vector3.zero;
            s_pointer = Vector2.zero;
            GUI.Reset();
            Drawn.Clear(); Errors.Clear();
            Resources.Clear();
            Time.Reset(); Screen.Reset();
            Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
            EventSystems.EventSystem.current = null;
            Event.current = null;
        }
    }
}
