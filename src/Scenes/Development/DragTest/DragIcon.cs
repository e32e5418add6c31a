/*
 * Moves a separate icon to follow the pointer while this object is dragged: the icon is shown when
 * the drag begins, repositioned on each drag event and hidden when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scenes.Development.DragTest
{
    public class DragIcon : MonoBehaviour
                        , IBeginDragHandler
              , IDragHandler
              , IEndDragHandler
    {
        [SerializeField]
        private Camera targetCamera;
        [SerializeField]
        private RectTransform dragIcon;
        private RectTransform parentRectTrans;

        /// <summary>
        /// Requires a parent with a RectTransform, since every position is computed in that
        /// parent's space.
        /// </summary>
        private void Awake()
        {
            parentRectTrans
                = transform.parent.GetComponent<RectTransform>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragIcon.gameObject.SetActive(true);
            SetPos(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            SetPos(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            dragIcon.gameObject.SetActive(false);
        }

        private void SetPos(Vector2 screenPos)
        {
            Vector2 localPos;
            // Converts the screen point through targetCamera into the parent's local space and
            // writes it as the icon's local position, so the icon tracks the pointer when it
            // shares that parent space.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentRectTrans
                , screenPos
                , targetCamera
                , out localPos
            );
            dragIcon.localPosition = localPos;
        }
    }
}
