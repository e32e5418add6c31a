/*
 * One stamp slot: SetData sets its sprite and click action, replacing the action from any earlier
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class BattleStampIcon : MonoBehaviour
    {
        [SerializeField] Button button;
        [SerializeField] Image image;

        public void SetData(Sprite icon, UnityEngine.Events.UnityAction onClick)
        {
            image.sprite = icon;
            button.SetListener(onClick);
        }
    }
}
