/*
 * Displays one condition's name in a slot; Hide also clears the text, so a hidden slot keeps no
 * name from an earlier Show.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
    public class UnitCustomConditionView : BaseScript
    {
        [SerializeField] Text conditonName;

        public void Show(CustomConditionVO vo)
        {
            SetActive(true);
            this.conditonName.text = vo.condition_name;
        }

        public void Hide()
        {
            SetActive(false);
            this.conditonName.text = string.Empty;
        }
    }
}
