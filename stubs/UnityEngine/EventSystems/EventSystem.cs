// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, event data, handler interfaces, EventTrigger, ExecuteEvents), written from this project's callers; the console drives it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem active;
        // Scenes without one still get one on first use (the code reads EventSystem.current freely).
        public static EventSystem current
        {
            // With no event system in the scene, reading current here makes one on a new object,
            // unlike Unity, where current is then null.
            get { if (active == null) active = new GameObject("EventSystem").AddComponent<EventSystem>(); return active; }
            set { active = value; }
        }
        public GameObject currentSelectedGameObject { get; private set; }
        bool selecting;

        protected virtual void OnEnable() { if (active == null) active = this; }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData data)
        {
            // A nested call while a selection is under way returns silently here; Unity also
            // refuses it but logs an error first.
            if (selecting || selected == currentSelectedGameObject) return;
            selecting = true;
            GameObject old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(old, data, ExecuteEvents.deselectHandler);
            ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
            selecting = false;
        }

        // Nothing is drawn: the pointer is over the UI from a console click until the console moves the mouse.
        internal GameObject pointerObject;
        /// <summary>
        /// True whenever the console has set pointerObject, with no raycast, unlike Unity, which
        /// asks the current input module whether the pointer is over an object.
        /// </summary>
        public bool IsPointerOverGameObject() { return pointerObject != null; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerObject != null; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerEnter, pointerPress;
        public Vector2 position, pressPosition;
        public int clickCount;
        public InputButton button;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);

        static bool Handles<T>(Component c) { return c is T && (!(c is Behaviour b) || b.isActiveAndEnabled); }

        // Calls every enabled component of the object implementing T; true if one did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool any = false;
            // A handler that throws stops this loop and reaches the caller here, unlike Unity,
            // which logs the exception and goes on to the next handler.
            foreach (Component c in target.GetComponents<Component>())
                if (Handles<T>(c)) { functor((T)(object)c, eventData); any = true; }
            return any;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject h = GetEventHandler<T>(root);
            Execute(h, eventData, callbackFunction);
            return h;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (Handles<T>(c)) return t.gameObject;
            return null;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    /// <summary>
    /// Only these seven handlers exist here, so entries of the other trigger types never fire,
    /// unlike Unity's EventTrigger, which handles all of them.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, ISelectHandler, IDeselectHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        void Raise(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.ToArray())
                if (e.eventID == id) e.callback.Invoke(data);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { Raise(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Raise(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Raise(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Raise(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Raise(EventTriggerType.PointerClick, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Raise(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Raise(EventTriggerType.Deselect, eventData); }
    }
}
