/*
 * Fills a catalog achievement panel from a UnitCatalogVO, where a unit counts as owned when its
 * get_flg is true. The panel shows owned/total, the owned percentage, and one gauge per attribute
 * colour and per weapon type, each fed with that group's total and owned counts. Init does all the
 * work in one pass and needs the serialized text and gauge fields assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogUnitAchivementView : BaseScript
    {
        [SerializeField] private Text totalText;
        [SerializeField] private Text percentText;
        [SerializeField] private CatalogAchivementChildView redGauge;
        [SerializeField] private CatalogAchivementChildView blueGauge;
        [SerializeField] private CatalogAchivementChildView greenGauge;
        [SerializeField] private CatalogAchivementChildView swordGauge;
        [SerializeField] private CatalogAchivementChildView spearGauge;
        [SerializeField] private CatalogAchivementChildView axeGauge;
        [SerializeField] private CatalogAchivementChildView bowGauge;
        [SerializeField] private CatalogAchivementChildView magicGauge;
        [SerializeField] private CatalogAchivementChildView healGauge;

        public void Init(UnitCatalogVO unitsVO)
        {
            var totalNum = unitsVO.units.Count;
            var reviwedList = unitsVO.units.Where(g => g.get_flg == true).ToList();

            // reviwed
            totalText.text = $"所持 {reviwedList.Count}/{totalNum}";
            // The ##0 format rounds to a whole number: 7 owned of 12 gives 58.33, shown as 58%.
            percentText.text = $"達成率 {reviwedList.Count / (float)totalNum * 100:##0}%";

            // attribute_type
            var attrTypeDic = new Dictionary<AttrType, int>();
            var attrTypeDicReviwed = new Dictionary<AttrType, int>();
            // A count is stored for every value of the enum, so the lookups below by named value
            // find a key.
            foreach (AttrType type in Enum.GetValues(typeof(AttrType)).Cast<AttrType>())
            {
                // Counts across all units, owned or not; the Reviwed dictionary holds the owned
                // share.
                attrTypeDic.Add(type, unitsVO.units.Count(unit => unit.attribute_type == type));
                attrTypeDicReviwed.Add(type, reviwedList.Count(unit => unit.attribute_type == type));
            }

            // weapon_type
            var weaponTypeDic = new Dictionary<WeaponType, int>();
            var weaponTypeDicReviwed = new Dictionary<WeaponType, int>();
            // Same counting as above, per weapon type; each type costs one pass over each list.
            foreach (WeaponType type in Enum.GetValues(typeof(WeaponType)).Cast<WeaponType>())
            {
                weaponTypeDic.Add(type, unitsVO.units.Count(unit => unit.weapon_type == type));
                weaponTypeDicReviwed.Add(type, reviwedList.Count(unit => unit.weapon_type == type));
            }
            // Each gauge gets the group's total count first and its owned count second.
            redGauge.Init(attrTypeDic[AttrType.Red], attrTypeDicReviwed[AttrType.Red]);
            blueGauge.Init(attrTypeDic[AttrType.Blue], attrTypeDicReviwed[AttrType.Blue]);
            greenGauge.Init(attrTypeDic[AttrType.Green], attrTypeDicReviwed[AttrType.Green]);

            swordGauge.Init(weaponTypeDic[WeaponType.Sword], weaponTypeDicReviwed[WeaponType.Sword]);
            spearGauge.Init(weaponTypeDic[WeaponType.Spear], weaponTypeDicReviwed[WeaponType.Spear]);
            axeGauge.Init(weaponTypeDic[WeaponType.Axe], weaponTypeDicReviwed[WeaponType.Axe]);
            bowGauge.Init(weaponTypeDic[WeaponType.Bow], weaponTypeDicReviwed[WeaponType.Bow]);
            magicGauge.Init(weaponTypeDic[WeaponType.Magic], weaponTypeDicReviwed[WeaponType.Magic]);
            healGauge.Init(weaponTypeDic[WeaponType.Heal], weaponTypeDicReviwed[WeaponType.Heal]);
        }

        private void InitAchivementGauge(CatalogAchivementChildView achivementChild, int enumValues, int total)
        {
        }
    }
}
