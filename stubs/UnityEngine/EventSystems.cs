// Stand-in for UnityEngine.EventSystems: EventSystem (selection, current), the handler interfaces the game implements,
// event data, ExecuteEvents (delivers an event to every enabled handler on a GameObject), UIBehaviour and a
// StandaloneInputModule that turns Input's axes and submit button into Move/Submit events on the selected object.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    /// <summary>
    /// Unity's MoveDirection also has a None value, which this enum lacks.
    /// </summary>
    public enum MoveDirection { Left, Up, Right, Down }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        /// <summary>
        /// With no EventSystem given to the constructor, this falls back to EventSystem.current,
        /// and it gives null or ignores the set when none is active; Unity's BaseEventData uses
        /// only the EventSystem it was built with.
        /// </summary>
        public GameObject selectedObject
        {
            get { var es = m_EventSystem ?? EventSystem.current; return es != null ? es.currentSelectedGameObject : null; }
            set { var es = m_EventSystem ?? EventSystem.current; if (es != null) es.SetSelectedGameObject(value, this); }
        }
    }

    /// <summary>
    /// Holds no pointer data at all; Unity's PointerEventData carries the position, button, press
    /// target and more.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    /// <summary>
    /// Only the direction is kept here; Unity's AxisEventData also carries a moveVector.
    /// </summary>
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled EventSystems in enabling order; the first is current (Unity warns about more than one).
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        private GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                foreach (var s in s_Systems) if (s.isActiveAndEnabled) return s;
                return null;
            }
            set
            {
                int i = s_Systems.IndexOf(value);
                if (i > 0) { s_Systems.RemoveAt(i); s_Systems.Insert(0, value); }
            }
        }

        public bool sendNavigationEvents = true;
        public bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting) { Debug.LogError("SetSelectedGameObject(" + selected + ") ignored: already selecting"); return; }
            alreadySelecting = true;
            try
            {
                if (ReferenceEquals(selected, m_CurrentSelected)) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { alreadySelecting = false; }
        }

        void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        void OnDisable() { s_Systems.Remove(this); }

        void Update()
        {
            if (current != this) return;
            var module = GetComponent<BaseInputModule>();
            if (module != null && module.IsActive()) module.Process();
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
        public abstract void Process();
    }

    // Keyboard / pad part of Unity's StandaloneInputModule. The host has no pointer device: a click is delivered
    // directly with ExecuteEvents. A move is sent when the axes leave the dead zone (no held-key repeat).
    public class StandaloneInputModule : BaseInputModule
    {
        public string horizontalAxis = "Horizontal";
        public string verticalAxis = "Vertical";
        /// <summary>
        /// There is no cancel button and no Cancel event in this stub; Unity's module also reads a
        /// cancelButton and sends ICancelHandler events.
        /// </summary>
        public string submitButton = "Submit";
        private bool m_WasMoving;

        public override void Process()
        {
            var es = eventSystem;
            if (es == null || !es.sendNavigationEvents) return;
            GameObject selected = es.currentSelectedGameObject;
            float x = Input.GetAxisRaw(horizontalAxis), y = Input.GetAxisRaw(verticalAxis);
            bool moving = x * x + y * y >= 0.36f;
            bool firstFrame = moving && !m_WasMoving;
            m_WasMoving = moving;
            if (selected == null) return;
            if (firstFrame)
            {
                var data = new AxisEventData(es);
                data.moveDir = Math.Abs(x) > Math.Abs(y) ? (x > 0 ? MoveDirection.Right : MoveDirection.Left)
                                                         : (y > 0 ? MoveDirection.Up : MoveDirection.Down);
                ExecuteEvents.Execute(selected, data, ExecuteEvents.moveHandler);
            }
            if (Input.GetButtonDown(submitButton))
                ExecuteEvents.Execute(es.currentSelectedGameObject, new BaseEventData(es), ExecuteEvents.submitHandler);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            var result = data as T;
            if (result == null) throw new ArgumentException("event data " + (data == null ? "null" : data.GetType().Name) + " is not a " + typeof(T).Name);
            return result;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        private static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null) return list;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                var b = c as Behaviour;
                if (b == null || b.isActiveAndEnabled) list.Add((T)(object)c);
            }
            return list;
        }

        // Calls functor on every enabled component of target implementing T; a throwing handler is logged and the
        // others still run, as in Unity. Returns whether any handler was found.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        // Delivers the event to the first object from root upwards that handles it (a click on a Button's Text child
        // reaches the Button).
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null) Execute(handler, eventData, functor);
            return handler;
        }
    }
}
