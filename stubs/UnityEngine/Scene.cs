// Stand-in for the Unity engine (scene objects, components, assets, Resources), not the engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_name;

        public string name
        {
            get => this is Component c && (object)c.m_go != null ? c.m_go.name : m_name;
            set { if (this is Component c && (object)c.m_go != null) c.m_go.name = value; else m_name = value; }
        }

        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
        internal Object CloneRaw() => (Object)MemberwiseClone();

        // Unity's rule: a destroyed object compares equal to null and is false.
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null) return !Alive(b);
            if ((object)b == null) return !Alive(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Deep copy of a GameObject (children, components by MemberwiseClone) at the original's world position; the clone's behaviours get Awake, then OnEnable when active.</summary>
        public static T Instantiate<T>(T original) where T : Object => Copy(original, null, false);
        /// <summary>As Instantiate, placed under parent keeping the original's local position.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, true);

        static T Copy<T>(T original, Transform parent, bool underParent) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.m_go;
            if ((object)src == null) { Object o = original.CloneRaw(); o.destroyed = false; return (T)o; }
            var fresh = new List<Behaviour>();
            GameObject g = GameObject.CloneTree(src, underParent ? parent : null, fresh);
            g.name = src.name + "(Clone)";
            if (!underParent) g.transform.localPosition = src.transform.position;
            // Awake runs on every cloned behaviour, even on inactive GameObjects; Unity delays
            // Awake until the object first becomes active.
            foreach (Behaviour b in fresh) Lifecycle.Call(b, "Awake");
            foreach (Behaviour b in fresh) if (Alive(b) && b.enabled && b.m_go.activeInHierarchy) Lifecycle.Call(b, "OnEnable");
            if (original is GameObject) return (T)(Object)g;
            return (T)(Object)g.comps[src.comps.IndexOf((Component)(Object)original)];
        }

        /// <summary>Immediate: a GameObject is detached, it and its subtree leave the scene and read as null (OnDisable/OnDestroy called); a component is removed.</summary>
        public static void Destroy(Object obj)
        {
            // Unity delays the real destruction until after the current Update loop, while here
            // the object reads as null as soon as Destroy returns; a Transform is skipped silently
            // here, where Unity logs an error.
            if (!Alive(obj)) return;
            if (obj is GameObject g) g.DestroyTree();
            else if (obj is Transform) return;
            else if (obj is Component c) c.m_go.RemoveComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>First component (or GameObject) of type T on an active GameObject in the scene.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject g in GameObject.live)
            {
                if (!g.activeInHierarchy) continue;
                if (g is T tg) return tg;
                foreach (Component c in g.comps) if (c is T t) return t;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>The scene: every GameObject created and not destroyed (nor registered as a Resources asset), in creation order.</summary>
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> comps = new List<Component>();
        bool m_active = true;

        GameObject(GameObject copyOf) { name = copyOf.name; m_active = copyOf.m_active; live.Add(this); }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
            comps.Add(new Transform { m_go = this });
        }
        /// <summary>typeof(RectTransform) among the components swaps the Transform for a RectTransform.</summary>
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => (Transform)comps[0];
        public bool activeSelf => m_active;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transform; t != null; t = t.m_parent) if (!t.m_go.m_active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_active) return;
            bool was = activeInHierarchy;
            m_active = value;
            if (was == activeInHierarchy) return;
            Notify(value ? "OnEnable" : "OnDisable");
            if (!value) Player.DropInactiveRoutines();
        }

        // Calls the message on the enabled behaviours of this subtree that follow this object's active state.
        void Notify(string message)
        {
            foreach (Component c in comps.ToArray())
                if (c is Behaviour b && Alive(b) && b.enabled) Lifecycle.Call(b, message);
            foreach (Transform ch in transform.children.ToArray())
                if (ch.m_go.m_active) ch.m_go.Notify(message);
        }

        /// <summary>AddComponent&lt;RectTransform&gt;() replaces the Transform (parent, children and local values kept) and returns it.</summary>
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform)) UseRectTransform();
                // Adding a plain Transform, or a RectTransform when one is already there, returns
                // the existing one; Unity refuses a second Transform with an error and returns
                // null.
                return transform;
            }
            // [RequireComponent] and [DisallowMultipleComponent] are not honoured here; Unity adds
            // the required components first and refuses duplicates of disallowed ones.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_go = this;
            comps.Add(c);
            if (c is Behaviour b)
            {
                // Awake is called even when the GameObject is inactive; Unity calls it only once
                // the object is active in the hierarchy.
                Lifecycle.Call(b, "Awake");
                if (Alive(b) && b.enabled && activeInHierarchy) Lifecycle.Call(b, "OnEnable");
            }
            return c;
        }

        void UseRectTransform()
        {
            Transform old = transform;
            var rt = new RectTransform { m_go = this };
            rt.CopyFrom(old);
            comps[0] = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T t) return t;
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Walk(list, includeInactive);
            return list.ToArray();
        }
        void Walk<T>(List<T> list, bool includeInactive)
        {
            foreach (Component c in comps) if (c is T t) list.Add(t);
            foreach (Transform ch in transform.children)
                if (includeInactive || ch.m_go.m_active) ch.m_go.Walk(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            // Inactive GameObjects are searched too; in Unity this overload only returns
            // components on active GameObjects.
            for (Transform t = transform; t != null; t = t.m_parent)
                foreach (Component c in t.m_go.comps) if (c is T r) return r;
            return default;
        }

        internal static GameObject CloneTree(GameObject src, Transform parent, List<Behaviour> fresh)
        {
            var g = new GameObject(src);
            foreach (Component c in src.comps)
            {
                // MemberwiseClone is shallow: reference fields of the copy still point at the
                // original's objects, whereas Unity remaps references inside the copied hierarchy
                // to the new copies.
                var k = (Component)c.CloneRaw();
                k.m_go = g; k.destroyed = false;
                if (k is Transform t) { t.m_parent = null; t.children = new List<Transform>(); }
                else if (k is Behaviour b) fresh.Add(b);
                g.comps.Add(k);
            }
            if (parent != null) g.transform.SetParent(parent, false);
            foreach (Transform ch in src.transform.children) CloneTree(ch.m_go, g.transform, fresh);
            return g;
        }

        internal void DestroyTree()
        {
            if (activeInHierarchy) Notify("OnDisable");
            transform.SetParent(null, true);
            Kill(true);
        }

        // Marks this subtree destroyed and takes it out of the scene; OnDestroy when callbacks.
        internal void Kill(bool callbacks)
        {
            destroyed = true;
            live.Remove(this);
            foreach (Component c in comps)
            {
                if (callbacks && c is Behaviour b && !b.destroyed) Lifecycle.Call(b, "OnDestroy");
                c.destroyed = true;
            }
            foreach (Transform ch in transform.children.ToArray()) if (!ch.m_go.destroyed) ch.m_go.Kill(callbacks);
        }

        // Takes this subtree out of the scene (Resources assets).
        internal void Unlist()
        {
            live.Remove(this);
            foreach (Transform ch in transform.children) ch.m_go.Unlist();
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enabled && activeInHierarchy) Lifecycle.Call(b, "OnDisable");
                Lifecycle.Call(b, "OnDestroy");
            }
            comps.Remove(c);
            c.destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject => m_go;
        public Transform transform => m_go?.transform;
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        /// <summary>Changing it on an active GameObject calls OnEnable / OnDisable.</summary>
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (value == m_enabled) return;
                m_enabled = value;
                if ((object)m_go != null && !destroyed && m_go.activeInHierarchy) Lifecycle.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs at once up to the first yield, then is stepped by Player.Frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => routine == null ? null : Player.Run(this, routine);
        /// <summary>Stops the coroutines started by that method name; as in Unity, not those started from an IEnumerator, and nothing here starts one by name.</summary>
        public void StopCoroutine(string methodName) { }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int startFrame;
        internal bool done, timed;
        internal float until;
        internal Coroutine waitFor;
        internal Coroutine() { }
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    /// <summary>Position = parent.position + localPosition (rotation and scale are stored, not applied).</summary>
    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> children = new List<Transform>();
        Vector3 m_localPosition, m_localScale = Vector3.one;
        Quaternion m_localRotation;

        internal void CopyFrom(Transform o)
        {
            m_localPosition = o.m_localPosition; m_localScale = o.m_localScale; m_localRotation = o.m_localRotation;
            children = o.children;
            foreach (Transform c in children) c.m_parent = this;
            m_parent = o.m_parent;
            if (m_parent != null) m_parent.children[m_parent.children.IndexOf(o)] = this;
        }

        public Transform parent { get => m_parent; set => SetParent(value); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position; Quaternion wr = rotation;
            m_parent?.children.Remove(this);
            m_parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = wp; rotation = wr; }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>A direct child by name, or a "a/b/c" path.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform hit = null;
                foreach (Transform c in t.children) if (c.m_go.name == part) { hit = c; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }
        public int GetSiblingIndex()
        {
            if (m_parent != null) return m_parent.children.IndexOf(this);
            int i = 0;
            foreach (GameObject g in GameObject.live)
            {
                if (g.transform == this) return i;
                if (g.transform.m_parent == null) i++;
            }
            return 0;
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.position + m_localPosition;
            set => m_localPosition = m_parent == null ? value : value - m_parent.position;
        }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : Quaternion.Add(m_parent.rotation, m_localRotation);
            set => m_localRotation = m_parent == null ? value : Quaternion.Sub(value, m_parent.rotation);
        }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        /// <summary>
        /// relativeTo is ignored and the angles are always added to the local euler angles; in
        /// Unity, Space.World rotates about the world axes.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) =>
            m_localRotation = Quaternion.Add(m_localRotation, Quaternion.Euler(xAngle, yAngle, zAngle));
        public Vector3 InverseTransformPoint(Vector3 position) => position - this.position;
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>Stand-in only: the rect's size in world units, centred on position.</summary>
        public Vector2 size = new Vector2(100f, 100f);
        /// <summary>0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right (y up).</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Corners come from position and size only; Unity's corners include the rect's
            // rotation and scale.
            Vector3 p = position; float hx = size.x / 2f, hy = size.y / 2f;
            fourCornersArray[0] = new Vector3(p.x - hx, p.y - hy, p.z);
            fourCornersArray[1] = new Vector3(p.x - hx, p.y + hy, p.z);
            fourCornersArray[2] = new Vector3(p.x + hx, p.y + hy, p.z);
            fourCornersArray[3] = new Vector3(p.x + hx, p.y - hy, p.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }
    }

    /// <summary>Orthographic, looking down z, pixelsPerUnit screen pixels per world unit, centred on the screen.</summary>
    public sealed class Camera : Behaviour
    {
        public float pixelsPerUnit = 100f;
        public static Camera main
        {
            get
            {
                // The first enabled Camera on an active GameObject, in creation order, with no tag
                // check; Unity's Camera.main is the first enabled camera tagged MainCamera.
                foreach (GameObject g in GameObject.live)
                    foreach (Component c in g.comps)
                        if (c is Camera cam && cam.enabled && g.activeInHierarchy) return cam;
                return null;
            }
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) * pixelsPerUnit + Screen.width / 2f, (position.y - c.y) * pixelsPerUnit + Screen.height / 2f, position.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - Screen.width / 2f) / pixelsPerUnit + c.x, (position.y - Screen.height / 2f) / pixelsPerUnit + c.y, position.z + c.z);
        }
    }

    public class Renderer : Component
    {
        /// <summary>Stand-in only: the bounds' size; bounds are centred on transform.position.</summary>
        public Vector3 size = new Vector3(1f, 1f, 0f);
        public Bounds bounds => new Bounds(transform.position, size);
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Collider2D : Behaviour { }

    public class Texture : Object
    {
        int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D s_white;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public static Texture2D whiteTexture => s_white ??= new Texture2D(4, 4) { name = "white" };
    }

    public static class ImageConversion
    {
        static readonly byte[] s_png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        /// <summary>PNG bytes only: size taken from the IHDR header; false for anything else.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (tex == null || data == null || data.Length < 24) return false;
            for (int i = 0; i < 8; i++) if (data[i] != s_png[i]) return false;
            int w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            int h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            if (w <= 0 || h <= 0) return false;
            tex.width = w; tex.height = h;
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        /// <summary>Stand-in constructor (Unity's Sprite.Create).</summary>
        public Sprite(Texture2D texture, Rect textureRect, string name) { this.texture = texture; this.textureRect = textureRect; this.name = name; }
        public Texture2D texture { get; }
        public Rect textureRect { get; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) =>
            new Font(fontnames != null && fontnames.Length > 0 ? fontnames[0] : "Arial");
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: makes asset loadable at path. A GameObject (with its children) leaves the scene: like a prefab it gets no Update/OnGUI and is not found by FindObjectOfType; Instantiate it.</summary>
        public static void Register(string path, Object asset)
        {
            s_assets[path] = asset;
            if (asset is GameObject g) g.Unlist();
        }
        public static void Clear() => s_assets.Clear();

        public static T Load<T>(string path) where T : Object =>
            path != null && s_assets.TryGetValue(path, out Object o) && o is T t ? t : null;

        /// <summary>All GameObjects / components of that type in the scene, active or not.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = new List<Object>();
            // Only objects in the scene list are returned, so assets passed to Register are left
            // out; Unity's FindObjectsOfTypeAll also returns loaded assets and prefabs.
            foreach (GameObject g in GameObject.live)
            {
                if (type.IsInstanceOfType(g)) list.Add(g);
                foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }
}
