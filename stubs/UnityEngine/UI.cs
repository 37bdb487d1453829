// Stand-in for Unity's UI: events with persistent and runtime listeners, the event system's
// handler interfaces, EventTrigger, the canvas, and the Selectable controls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener set in the scene: a target object and a method name, with an int argument or none.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public int intArgument;
    }

    public enum PersistentListenerMode { EventDefined, Void, Int }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Runtime = new List<Delegate>();

        /// <summary>Removes the listeners added from script; persistent ones stay.</summary>
        public void RemoveAllListeners() { m_Runtime.Clear(); }

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToList())
            {
                if (!call.target)
                    continue;
                object[] callArgs = call.mode == PersistentListenerMode.Void ? new object[0]
                    : call.mode == PersistentListenerMode.Int ? new object[] { call.intArgument } : args;
                MethodInfo method = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, callArgs.Select(a => a.GetType()).ToArray(), null);
                try
                {
                    method.Invoke(call.target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            foreach (Delegate d in m_Runtime.ToList())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Runtime.Add(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Runtime.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}

namespace UnityEditor.Events
{
    /// <summary>Stand-in for the editor's tools that set persistent listeners, as the scene would hold them.</summary>
    public static class UnityEventTools
    {
        static void Add(UnityEventBase unityEvent, Delegate call, PersistentListenerMode mode, int argument)
        {
            if (!(call.Target is UnityEngine.Object target))
                throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object.");
            unityEvent.m_PersistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, mode = mode, intArgument = argument });
        }

        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { Add(unityEvent, call, PersistentListenerMode.Void, 0); }

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            Add(unityEvent, call, PersistentListenerMode.EventDefined, 0);
        }

        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) { Add(unityEvent, call, PersistentListenerMode.Void, 0); }

        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
        {
            Add(unityEvent, call, PersistentListenerMode.Int, argument);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public enum EventTriggerType { PointerClick = 4 }

    /// <summary>
    /// Only pointer clicks reach the entries here; Unity's EventTrigger also handles enter, exit,
    /// drag and the other EventTriggerType values, which this stub lacks.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers)
                if (entry.eventID == id)
                    entry.callback.Invoke(eventData);
        }

        public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }
}

namespace UnityEngine
{
    /// <summary>Marks the root of a UI: the event system sends input to the topmost active child of the screen canvas.</summary>
    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{

    public class Text : MonoBehaviour
    {
        [SerializeField] string m_Text = "";
        internal static readonly Color defaultColor = new Color(50f / 255, 50f / 255, 50f / 255);

        public Color color = defaultColor;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>Its own flag, and every CanvasGroup on it and above it.</summary>
        public bool IsInteractable()
        {
            // Walks every parent with no stop; Unity's Selectable stops at a CanvasGroup whose
            // ignoreParentGroups is set, a field this stub's CanvasGroup lacks.
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                    if (!group.interactable)
                        return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button counts here, as PointerEventData has no button; Unity's Button
            // reacts to the left button only.
            if (isActiveAndEnabled && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Raises onValueChanged only when the value changes.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Clamped to 0..1; raises onValueChanged only when the value changes.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                // The range is fixed at 0..1 here; Unity's Slider clamps to its minValue and
                // maxValue, 0 and 1 by default, and can round to whole numbers.
                float clamped = Math.Clamp(value, 0f, 1f);
                if (m_Value == clamped)
                    return;
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";

        /// <summary>
        /// Setting text raises no event in this stub; Unity's InputField sends onValueChanged when
        /// the text changes.
        /// </summary>
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
