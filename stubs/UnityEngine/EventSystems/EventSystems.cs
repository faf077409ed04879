// Stand-in for UnityEngine.EventSystems (Unity UI): event data, pointer/drag handlers, EventTrigger; the host sends events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems {
    /// <summary>
    /// Built without arguments and carrying nothing; Unity's event data is constructed with an
    /// EventSystem and keeps it, a used flag and the selected object.
    /// </summary>
    public class BaseEventData { }

    public class PointerEventData : BaseEventData {
        public Vector2 position, delta, pressPosition;
        public bool dragging;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    // Unity's numbering, trimmed to the pointer and drag events.
    public enum EventTriggerType { PointerDown = 2, PointerUp, PointerClick, Drag, BeginDrag = 13, EndDrag }

    public abstract class UIBehaviour : MonoBehaviour {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>
    /// Only the six pointer and drag handlers are implemented; Unity's EventTrigger also answers
    /// enter, exit, drop, scroll, select and other events.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data) {
            foreach (var e in triggers.ToArray())
                if (e.eventID == id) e.callback?.Invoke(data);
        }
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
    }

    // For the host (the event system here): delivers one pointer event like Unity's ExecuteEvents.ExecuteHierarchy,
    // i.e. to every active, enabled handler on the first object from target up its parents that has one.
    public static class PointerEvents {
        public static bool Send(GameObject target, EventTriggerType type, PointerEventData data) {
            for (var t = target ? target.transform : null; t != null; t = t.parent) {
                bool hit = false;
                foreach (var h in t.gameObject.GetComponents<IEventSystemHandler>()) {
                    if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                    if (type == EventTriggerType.PointerDown && h is IPointerDownHandler d) d.OnPointerDown(data);
                    else if (type == EventTriggerType.PointerUp && h is IPointerUpHandler u) u.OnPointerUp(data);
                    else if (type == EventTriggerType.PointerClick && h is IPointerClickHandler c) c.OnPointerClick(data);
                    else if (type == EventTriggerType.BeginDrag && h is IBeginDragHandler bd) bd.OnBeginDrag(data);
                    else if (type == EventTriggerType.Drag && h is IDragHandler dr) dr.OnDrag(data);
                    else if (type == EventTriggerType.EndDrag && h is IEndDragHandler ed) ed.OnEndDrag(data);
                    else continue;
                    hit = true;
                }
                if (hit) return true;
            }
            return false;
        }
    }
}
