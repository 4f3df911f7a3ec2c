// Stand-in for Unity's UnityEngine.EventSystems.EventSystem and UIBehaviour. There is no raycasting: pointer input
// from the host (StandIn.Engine) goes to every active and enabled pointer handler, once per frame in EarlyUpdate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems, most recently enabled first.
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        /// <summary>The most recently enabled EventSystem, or null when none is enabled.</summary>
        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(s => !s);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
            set
            {
                if (!value || enabledSystems.RemoveAll(s => ReferenceEquals(s, value)) == 0) return;
                enabledSystems.Insert(0, value);
            }
        }

        private void OnEnable()
        {
            enabledSystems.RemoveAll(s => ReferenceEquals(s, this));
            enabledSystems.Insert(0, this);
        }

        private void OnDisable()
        {
            enabledSystems.RemoveAll(s => ReferenceEquals(s, this));
        }

        #region Pointer dispatch (stand-in)

        // The press being tracked between PointerDown and PointerUp.
        private static PointerEventData activePointer;

        internal static void ClearStatic()
        {
            enabledSystems.Clear();
            activePointer = null;
        }

        private static Vector2 PointerScreenPosition
        {
            get { var p = StandIn.Engine.PointerPosition; return new Vector2(p.x, p.y); }
        }

        /// <summary>Runs once per frame (StandIn.Engine.EarlyUpdate): press, drag, then release.</summary>
        internal static void DispatchPointer()
        {
            if (StandIn.Engine.PointerPressedThisFrame)
            {
                var position = PointerScreenPosition;
                activePointer = new PointerEventData(current)
                {
                    pointerId = -1,
                    position = position,
                    pressPosition = position,
                    delta = Vector2.zero,
                    button = PointerEventData.InputButton.Left,
                    eligibleForClick = true,
                    clickTime = Time.unscaledTime,
                    clickCount = 1,
                };
                GameObject first = Send<IPointerDownHandler>(activePointer, (h, e) => h.OnPointerDown(e));
                activePointer.pointerPress = first;
                activePointer.rawPointerPress = first;
            }

            if (StandIn.Engine.PointerMovedThisFrame && activePointer != null)
            {
                var position = PointerScreenPosition;
                activePointer.delta = position - activePointer.position;
                activePointer.position = position;
                if (activePointer.delta.sqrMagnitude > 0f)
                {
                    activePointer.dragging = true;
                    activePointer.eligibleForClick = false;
                    GameObject first = Send<IDragHandler>(activePointer, (h, e) => h.OnDrag(e));
                    if (activePointer.pointerDrag == null) activePointer.pointerDrag = first;
                }
            }

            if (StandIn.Engine.PointerReleasedThisFrame && activePointer != null)
            {
                var position = PointerScreenPosition;
                activePointer.delta = position - activePointer.position;
                activePointer.position = position;
                Send<IPointerUpHandler>(activePointer, (h, e) => h.OnPointerUp(e));
                activePointer.dragging = false;
                activePointer.pointerPress = null;
                activePointer.rawPointerPress = null;
                activePointer.pointerDrag = null;
                activePointer = null;
            }
        }

        // Sends to every live, active and enabled component implementing T; returns the first receiver's object.
        private static GameObject Send<T>(PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            GameObject first = null;
            foreach (var component in StandIn.Runtime.LiveOf(typeof(T)).ToList())
            {
                if (component == null || !StandIn.Runtime.IsActive(component)) continue;
                if (!(component is T handler)) continue;
                if (first == null) first = component.gameObject;
                try
                {
                    call(handler, data);
                }
                catch (Exception e)
                {
                    // Unity's event dispatch logs a handler's exception and goes on to the next one.
                    StandIn.Runtime.Report(e);
                }
            }
            return first;
        }

        #endregion
    }
}
