/*
 * Receives pointer down, up and drag callbacks from the Unity EventSystem for this object and
 * passes each one on through an event. It also keeps the latest event data of each kind for code
 * that polls instead of subscribing. Pressing is set on down and cleared on up, so it reflects
 * whether a press is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelsara.Galaga.Gameplay.Input
{
    public class InputController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private bool pressing;

        /// <summary>
        /// Each field holds the last event of its kind and is null until that kind of event has
        /// happened once.
        /// </summary>
        private PointerEventData dragPointerEventData;
        private PointerEventData pressPointerEventData;
        private PointerEventData releasePointerEventData;

        public delegate void PointerDataDelegate(PointerEventData pointerEventData);
        
        public event PointerDataDelegate OnPointerDownEvent;
        public event PointerDataDelegate OnPointerUpEvent;
        public event PointerDataDelegate OnPointerDragEvent;

        public PointerEventData DragPointerEventData => dragPointerEventData;

        public bool Pressing => pressing;

        public PointerEventData PressPointerEventData => pressPointerEventData;

        public PointerEventData ReleasePointerEventData => releasePointerEventData;
        
        public  void OnPointerDown(PointerEventData eventData)
        {
            pressing = true;
            pressPointerEventData = eventData;
            DispatchOnPointerDownEvent(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            pressing = false;
            releasePointerEventData = eventData;
            DispatchOnPointerUpEvent(eventData);
        }
        
        public void OnDrag(PointerEventData eventData)
        {
            dragPointerEventData = eventData;
            DispatchOnPointerDragEvent(eventData);
        }

        private void DispatchOnPointerDownEvent(PointerEventData eventData)
        {
            // The null check skips dispatch when there are no subscribers, since raising a null
            // event would throw.
            if (OnPointerDownEvent != null) OnPointerDownEvent(eventData);
        }

        private void DispatchOnPointerUpEvent(PointerEventData eventData)
        {
            if (OnPointerUpEvent != null) OnPointerUpEvent(eventData);
        }
        
        private void DispatchOnPointerDragEvent(PointerEventData eventData)
        {
            if (OnPointerDragEvent != null) OnPointerDragEvent(eventData);
        }


    }
}
