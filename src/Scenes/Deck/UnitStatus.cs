/*
 * Fills a main unit's status panel with its total HP and power, its battle ability name, and its
 * special ability name with level; a null unit clears all four fields instead.
 */
using UnityEngine;
using Shared;
using Core;
using Core.VO;
using UnityEngine.UI;

namespace Scenes.Deck
{
    public class UnitStatus : IUnitStatus
    {
        [SerializeField]
        private Shared.Number
            unitHp;
        [SerializeField]
        private Shared.Number
            unitPower;
        [SerializeField]
        private Text
            unitAbilityName;
        [SerializeField]
        private Text
            unitSpAbilityName;

        public override void SetData(UnitVO vo)
        {
            if (vo == null)
            {
                SetEmpty();
                return;
            }

            unitHp.SetNum(vo.total_hp);
            unitPower.SetNum(vo.total_power);
            unitAbilityName.text = vo.battle_ability.name;
            // Joins the name and level with a space and "Lv.", so a level 3 ability shows its name
            // followed by " Lv.3".
            unitSpAbilityName.text = string.Format("{0} Lv.{1}"
                , vo.sp_battle_ability.name
                , vo.sp_battle_ability.level
            );
        }

        public override void SetEmpty()
        {
            unitHp.Reset();
            unitPower.Reset();
            unitAbilityName.text = string.Empty;
            unitSpAbilityName.text = string.Empty;
        }
    }
}
