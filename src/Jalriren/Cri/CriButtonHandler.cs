/*
 * Gives a selectable UI element sound and cursor feedback. A pointer press plays the system SE cue
 * set in the inherited _cueName. Select and deselect events go to AppEventHandler together with
 * the serialized cursor type.
 */
using Core;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalriren.Cri
{
    [RequireComponent(typeof(UIBehaviour))]
    public class CriButtonHandler : CriUiHandler<UIBehaviour>, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField]
        SelectCursorType cursorType;
        
        public void OnPointerDown(PointerEventData eventData)
        {
            PlaySe();
        }

        public void OnSelect(BaseEventData eventData)
        {
            AppEventHandler.OnSelect(cursorType, eventData, this.transform, this.transform);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            AppEventHandler.OnDeselect(cursorType, eventData, this.transform);
        }
        
    }
}
