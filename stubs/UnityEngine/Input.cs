// Stand-in for the Unity engine: the Input System's mouse, whose state the host sets, and the
// EventSystem's pointer handler interfaces, whose events the host delivers.
using System;

namespace UnityEngine.InputSystem
{
    namespace Controls
    {
        public class ButtonControl
        {
            public bool isPressed { get; private set; }
            public bool wasPressedThisFrame { get; private set; }
            public bool wasReleasedThisFrame { get; private set; }

            /// <summary>Host input: the button goes down (this frame) or up.</summary>
            public void Press() { if (!isPressed) { isPressed = true; wasPressedThisFrame = true; } }
            public void Release() { if (isPressed) { isPressed = false; wasReleasedThisFrame = true; } }
            internal void EndFrame() { wasPressedThisFrame = false; wasReleasedThisFrame = false; }
        }

        public class Vector2Control
        {
            private Vector2 value;
            public Vector2 ReadValue() => value;
            /// <summary>Host input: the control's value.</summary>
            public void Set(Vector2 v) => value = v;
        }
    }

    public class Mouse
    {
        /// <summary>
        /// Here it is never null unless the host sets it so, while the Input System gives null when
        /// no mouse is present.
        /// </summary>
        public static Mouse current { get; internal set; } = new Mouse();
        public Controls.ButtonControl leftButton { get; } = new Controls.ButtonControl();
        public Controls.ButtonControl rightButton { get; } = new Controls.ButtonControl();
        public Controls.Vector2Control position { get; } = new Controls.Vector2Control();
        public Controls.Vector2Control scroll { get; } = new Controls.Vector2Control();
    }
}

namespace UnityEngine.Input
{
    internal static class InputState
    {
        internal static void EndFrame()
        {
            var m = InputSystem.Mouse.current;
            m.leftButton.EndFrame();
            m.rightButton.EndFrame();
            m.scroll.Set(Vector2.zero);
        }
        internal static void Reset() => InputSystem.Mouse.current = new InputSystem.Mouse();
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is ignored here, while Unity keeps it in the event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }
}
