/*
 * Builds one deck slot. It clones an illustration prefab under the mask so that the mask clips it,
 * then takes the background colour and frame from DeckUnitCellIcon by the unit's icon type.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Scenes.Profile
{
    public class DeckUnitCellView : BaseScript
    {
        [SerializeField]
        private Image illustration;
        [SerializeField]
        private Image mask;
        [SerializeField]
        private Image frame;
        [SerializeField]
        private Image backGround;

        public void Init(UnitVO unit, GameObject illustration, DeckUnitCellIcon icon_assets)
        {
            var go = Instantiate(illustration);
            // Passing false keeps the clone's local transform values, so the clone sits relative
            // to the mask. The 1.15 scale then enlarges it slightly past the mask edges.
            go.transform.SetParent(this.mask.transform, false);
            go.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
            // This clears the Image field, not the parameter, so the instantiated object is the
            // only illustration shown.
            this.illustration.sprite = null;
            this.backGround.color = icon_assets.UnitIconBgColor(unit.icon_type);
            this.frame.sprite = icon_assets.UnitIconFrame(unit.icon_type);
        }
    }
}
