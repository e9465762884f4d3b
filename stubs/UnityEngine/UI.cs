// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.SceneManagement), not the engine.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        bool m_raycastTarget = true;
        public virtual bool raycastTarget { get => m_raycastTarget; set => m_raycastTarget = value; }
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public virtual string text
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return m_Text; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { m_Text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Slider : MonoBehaviour
    {
        float m_min, m_max = 1f, m_value;
        public float minValue { get => m_min; set { m_min = value; this.value = m_value; } }
        public float maxValue { get => m_max; set { m_max = value; this.value = m_value; } }
        /// <summary>
        /// Setting value here only clamps; Unity's Slider also raises onValueChanged when the value
        /// changes.
        /// </summary>
        public float value { get => m_value; set => m_value = Mathf.Clamp(value, m_min, m_max); }
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        List<OptionData> m_options = new List<OptionData>();
        int m_value;
        public List<OptionData> options { get => m_options; set => m_options = value ?? new List<OptionData>(); }
        /// <summary>
        /// Setting value raises no onValueChanged here, unlike Unity's Dropdown.
        /// </summary>
        public int value { get => m_value; set => SetValueWithoutNotify(value); }
        public void SetValueWithoutNotify(int input) => m_value = Mathf.Clamp(input, 0, Mathf.Max(0, m_options.Count - 1));
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>The first EventSystem enabled; cleared when it is destroyed.</summary>
        public static EventSystem current { get; set; }
        void OnEnable() { if (current == null) current = this; }
        /// <summary>
        /// Only destruction clears current here; in Unity, disabling the EventSystem already
        /// removes it.
        /// </summary>
        void OnDestroy() { if (ReferenceEquals(current, this)) current = null; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Placeholder: src only imports the namespace.</summary>
    public static class SceneManager { }
}
