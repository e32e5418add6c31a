/*
 * The drag callbacks set a flag that pauses Update, so the list moves freely under the finger. At
 * drag end the scroll position is turned into a page index; on other frames Update eases the list
 * toward hIndex's position. Pages are spread evenly from 0 to 1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Shared
{
    /// <summary>
    /// Pages a horizontal ScrollRect: each child of the content is one page. After a drag the
    /// nearest page is taken and the list slides to it; setting hIndex slides to that page, and
    /// forcePositionUpdate makes the next move a jump.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public int hIndex;

        public bool forcePositionUpdate;

        // スワイプでページが変わったとき
        public Action<int> OnUpdateHIndex;

        [SerializeField]
        private float snapSpeed = 10f;

        private ScrollRect scrollRect;
        private bool dragging;

        void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
        }

        /// <summary>
        /// Counted again on each use, so pages added or removed are picked up without a reset.
        /// </summary>
        private int PageCount
        {
            get
            {
                var count = 0;
                foreach (Transform page in scrollRect.content)
                {
                    count++;
                }
                return count;
            }
        }

        private float PagePosition(int index)
        {
            // With 5 pages, page 3 sits at 3/4 = 0.75. One page or none maps to 0, which avoids
            // dividing by zero.
            return PageCount > 1 ? (float)index / (PageCount - 1) : 0f;
        }

        public void OnBeginDrag(PointerEventData e)
        {
            dragging = true;
        }

        public void OnEndDrag(PointerEventData e)
        {
            dragging = false;
            if (PageCount < 2)
            {
                return;
            }
            // With 4 pages and position 0.6: 0.6 × 3 = 1.8, which rounds to page 2. The clamp
            // keeps an overscrolled position, below 0 or above 1, on a real page.
            var index = (int)Math.Round(scrollRect.horizontalNormalizedPosition * (PageCount - 1));
            index = Math.Max(0, Math.Min(index, PageCount - 1));
            if (index != hIndex)
            {
                hIndex = index;
                if (OnUpdateHIndex != null)
                {
                    OnUpdateHIndex(hIndex);
                }
            }
        }

        void Update()
        {
            if (dragging)
            {
                return;
            }
            var target = PagePosition(hIndex);
            if (forcePositionUpdate)
            {
                forcePositionUpdate = false;
                scrollRect.horizontalNormalizedPosition = target;
                return;
            }
            var current = scrollRect.horizontalNormalizedPosition;
            // Each frame this closes a share snapSpeed × deltaTime of the remaining gap. The share
            // is capped at 1, so a long frame lands on the target and does not overshoot.
            scrollRect.horizontalNormalizedPosition = current + (target - current) * Math.Min(1f, snapSpeed * Time.deltaTime);
        }
    }
}
