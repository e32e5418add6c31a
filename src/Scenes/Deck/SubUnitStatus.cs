/*
 * Shows a support unit's HP and power as a plus-prefixed tenth of the unit's totals, along with
 * its support ability name, and clears every field when given no unit.
 */
using UnityEngine;
using Shared;
using Core;
using Core.VO;
using UnityEngine.UI;

namespace Scenes.Deck
{
    public class SubUnitStatus : IUnitStatus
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

        public override void SetData(UnitVO vo)
        {
            if (vo == null)
            {
                SetEmpty();
                return;
            }

            // Divides by 10 and truncates toward zero: a total_hp of 1234 gives 123.4, shown as
            // "+123".
            string hp = "+" + (int)(vo.total_hp / 10.0f);
            string atk = "+" + (int)(vo.total_power / 10.0f);

            unitHp.SetNumStr(hp);
            unitPower.SetNumStr(atk);
            unitAbilityName.text = vo.support_ability.name;
        }

        public override void SetEmpty()
        {
            unitHp.Reset();
            unitPower.Reset();
            unitAbilityName.text = string.Empty;
        }
    }
}
