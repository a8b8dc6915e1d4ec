// Stand-in for UnityEngine.EventSystems (Unity UI): event data, pointer handler interfaces, EventTrigger and an EventSystem
// through which the host passes pointer events (there is no input module or raycaster).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }

        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public int clickCount { get; set; }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Drop = 6,
        Scroll = 7,
        UpdateSelected = 8,
        Select = 9,
        Deselect = 10,
        Move = 11,
        InitializePotentialDrag = 12,
        BeginDrag = 13,
        EndDrag = 14,
        Submit = 15,
        Cancel = 16
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
            set { m_Delegates = value; }
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }

    public class EventSystem : UIBehaviour
    {
        [SerializeField] int m_DragThreshold = 10;

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        // Host hook, not a Unity member: a tap on the target is a pointer down, a pointer up and a click (the later ones
        // only while the target stays active).
        public static void Tap(GameObject target)
        {
            if (!Reachable(target)) return;
            var data = new PointerEventData(null) { pointerEnter = target, clickCount = 1 };
            data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            if (!target.activeInHierarchy) return;
            ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            if (!target.activeInHierarchy) return;
            ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        // Host hook, not a Unity member: a pointer pressed on the target.
        public static void PointerDown(GameObject target)
        {
            if (!Reachable(target)) return;
            var data = new PointerEventData(null) { pointerEnter = target };
            data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
        }

        // Host hook, not a Unity member: a pointer released over the target.
        public static void PointerUp(GameObject target)
        {
            if (!Reachable(target)) return;
            var data = new PointerEventData(null) { pointerEnter = target };
            ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
        }

        // A pointer reaches only an active object, and not one under an enabled CanvasGroup that lets rays through.
        static bool Reachable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.blocksRaycasts) return false;
            return true;
        }

        // As Unity's ExecuteEvents.ExecuteHierarchy: the first object from the target up its parents that has an active
        // handler of the kind gets the event on all such handlers; returns that object, or null.
        static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> handle) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (Component c in t.GetComponents<Component>())
                {
                    T h = c as T;
                    Behaviour b = c as Behaviour;
                    if (h != null && (b == null || b.isActiveAndEnabled)) handlers.Add(h);
                }
                if (handlers.Count == 0) continue;
                // As Unity's ExecuteEvents: an exception in a handler is logged and the rest go on.
                foreach (T h in handlers)
                    try { handle(h); }
                    catch (Exception e) { PlayerLoop.Report(e); }
                return t.gameObject;
            }
            return null;
        }
    }
}
