/*
 * Pointer-down records when and where a press began, Update compares the time held with the
 * threshold each frame, and pointer-up ends the press. The pressing and invoked flags tie the
 * three together.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Shared
{
    /// <summary>
    /// Fires once when a press on this object is held for holdOnThreshold seconds; onRelease runs
    /// on every release of a press that began while interactable.
    /// </summary>
    public class LongTap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;

        public float holdOnThreshold = 0.5f;

        public Action onLongTap;

        // 押された位置(スクリーン座標)
        public Action<float, float> onLongTapScreenPos;

        public Action onRelease;

        private bool pressing;
        private bool invoked;
        private float pressTime;
        private Vector2 pressPosition;

        public void OnPointerDown(PointerEventData e)
        {
            if (!interactable)
            {
                return;
            }
            pressing = true;
            // Cleared on each new press so every held press can fire once; Update sets it after
            // firing, so a long hold does not fire again each frame.
            invoked = false;
            pressTime = Time.time;
            pressPosition = e.position;
        }

        public void OnPointerUp(PointerEventData e)
        {
            if (!pressing)
            {
                return;
            }
            pressing = false;
            if (onRelease != null)
            {
                onRelease();
            }
        }

        void Update()
        {
            // With holdOnThreshold 0.5 and a press at time 3.0, this fires on the first frame at
            // or after 3.5, if the press is still held.
            if (!pressing || invoked || Time.time - pressTime < holdOnThreshold)
            {
                return;
            }
            invoked = true;
            if (onLongTap != null)
            {
                onLongTap();
            }
            if (onLongTapScreenPos != null)
            {
                onLongTapScreenPos(pressPosition.x, pressPosition.y);
            }
        }
    }
}
