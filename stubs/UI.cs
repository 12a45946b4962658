// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems), TextMesh
// Pro's texts, input fields and dropdowns, and UI Extensions' ReorderableList. Controls hold their
// values and call their events; nothing is drawn (the host's "show" prints them).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Calls each listener in turn; an exception in one is logged and the others still run.</summary>
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) Engine.Safe(() => l()); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) Engine.Safe(() => l(arg0)); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public int pixelDragThreshold = 10;
        /// <summary>
        /// The constructor makes this instance EventSystem.current as soon as it is built, unlike
        /// Unity, which sets current when an event system is enabled.
        /// </summary>
        public EventSystem() { current = this; }
    }

    /// <summary>Stands in for an EventTrigger with a PointerDown and a PointerUp entry.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public UnityEvent pointerDown = new UnityEvent();
        public UnityEvent pointerUp = new UnityEvent();
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
        public bool isOn
        {
            get => on;
            set { if (on != value) { on = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Slider : Selectable
    {
        float current;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
        /// <summary>Kept within 0..1.</summary>
        public float value
        {
            get => current;
            set { value = Mathf.Clamp01(value); if (current != value) { current = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>Its own transform is the list; a drop into a full list is refused.</summary>
    public class ReorderableList : MonoBehaviour
    {
        public struct ReorderableListEventStruct { }

        public int maxItems = int.MaxValue;
        public UnityEvent<ReorderableListEventStruct> OnElementDropped { get; } = new UnityEvent<ReorderableListEventStruct>();

        /// <summary>Moves a row into this list at index, then calls the drop event; false when refused.</summary>
        internal bool Drop(Transform row, int index)
        {
            if (!ReferenceEquals(row.parent, transform) && transform.childCount >= maxItems) return false;
            row.SetParent(transform, index);
            OnElementDropped.Invoke(new ReorderableListEventStruct());
            return true;
        }
    }
}

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_Text : Behaviour
    {
        public string text = "";
        public TMP_FontAsset font;
        public float fontSize = 36;
        public float lineSpacing;
        public float paragraphSpacing;
        public Color color = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        string current = "";
        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
        public string text
        {
            get => current;
            set { value ??= ""; if (current != value) { current = value; onValueChanged.Invoke(value); } }
        }
    }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        int current;
        public List<string> options = new List<string>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();
        public int value
        {
            get => current;
            // Any index is stored here, even one outside the options list, unlike TextMesh Pro's
            // dropdown, which clamps the value to the range of its options before storing it.
            set { if (current != value) { current = value; onValueChanged.Invoke(value); } }
        }
    }
}
