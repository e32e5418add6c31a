/*
 * Shows a weapon's HP, power and skill name, and passes its evolved and maximum evolve counts to
 * UnitUtil.ShowEvolves along with the blank images. A null weapon resets the numbers, blanks the
 * name and passes zero for both counts.
 */
using UnityEngine;
using System.Collections.Generic;
using Shared;
using Core;
using Core.VO;
using UnityEngine.UI;
using Scenes.Unit;

namespace Scenes.Deck
{
    public class WeaponStatus : MonoBehaviour
    {
        [SerializeField]
        private List<Image>
            evolveBlanks;
        [SerializeField]
        private Shared.Number
            hp;
        [SerializeField]
        private Shared.Number
            power;
        [SerializeField]
        private Text
            skillName;

        public void SetData(WeaponVO vo)
        {
            if (vo == null)
            {
                SetEmpty();
                return;
            }

            // HP and power come straight from the weapon's hp and power, unlike the unit panels,
            // which read total_hp and total_power.
            hp.SetNum(vo.hp);
            power.SetNum(vo.power);
            skillName.text = vo.skill_name;
            UnitUtil.ShowEvolves(
                evolveBlanks
                , vo.evolved_num
                , vo.max_evolve_num
            );
        }

        public void SetEmpty()
        {
            hp.Reset();
            power.Reset();
            skillName.text = string.Empty;
            UnitUtil.ShowEvolves(
                evolveBlanks
                , 0
                , 0
            );
        }
    }
}
