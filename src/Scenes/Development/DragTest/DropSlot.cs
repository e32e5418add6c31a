/*
 * A drag-test drop target that logs pointer enter and exit by object name, and on a drop logs a
 * warning and tints this object's Image red; nothing here resets the colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes.Development.DragTest
{
    public class DropSlot : MonoBehaviour
                        , IDropHandler
              , IPointerEnterHandler
              , IPointerExitHandler
    {
        public void OnDrop(PointerEventData eventData)
        {
            Debug.LogWarning("OnDrop name:" + name);
            GetComponent<Image>().color = Color.red;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Debug.Log("OnPointerEnter:" + name);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Debug.Log("OnPointerExit:" + name);
        }
    }
}
