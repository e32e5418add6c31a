/*
 * Builds the weapon catalog's achievement panel: an overall owned/total count with a percentage,
 * plus one gauge per weapon type and one per rarity 3 to 5. Init counts every weapon and the
 * subset whose get_flg is true, then tallies both counts per WeaponType value and per rarity 1 to
 * 5 into dictionaries. Each gauge's Init gets its (total, held) pair from those dictionaries.
 * ChildrenAnimation then starts every gauge's animation, so it is meant to run after Init has
 * filled them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using System.Linq;

namespace Scenes.Catalog {
  public class CatalogWeaponAchivementView : BaseScript {
    [SerializeField] private Text totalText;
    [SerializeField] private Text getAchivementText;
    [SerializeField] private CatalogAchivementChildView swordGauge;
    [SerializeField] private CatalogAchivementChildView spearGauge;
    [SerializeField] private CatalogAchivementChildView axeGauge;
    [SerializeField] private CatalogAchivementChildView bowGauge;
    [SerializeField] private CatalogAchivementChildView magicGauge;
    [SerializeField] private CatalogAchivementChildView healGauge;
    [SerializeField] private CatalogAchivementChildView rarity03Gauge;
    [SerializeField] private CatalogAchivementChildView rarity04Gauge;
    [SerializeField] private CatalogAchivementChildView rarity05Gauge;
    public void Init(WeaponCatalogVO weaponVOs) {
      var allWeaponNum = weaponVOs.weapons.Count;
      var heldWeapons = weaponVOs.weapons.Where(w => w.get_flg == true).ToList();
      // Held means get_flg is true; the total counts every weapon in the catalog, held or not.
      totalText.text = string.Format("所持 {0}/{1}",heldWeapons.Count, allWeaponNum);
      // The ratio is scaled to percent and formatted with no decimals, e.g. 12 held of 40 gives
      // 0.3 * 100 = 30, shown as "達成率 30%".
      getAchivementText.text = string.Format("達成率 {0:##0}%",(float) heldWeapons.Count / (float) allWeaponNum * 100);

      // 武器種類の表のデータを作成
      var weaponAllNum = new Dictionary<WeaponType,int>();
      var weaponHoldNum = new Dictionary<WeaponType,int>();
      // Every WeaponType value gets a key, so the Sword to Heal lookups below always find an
      // entry, even when the count is 0.
      foreach(WeaponType type in Enum.GetValues(typeof(WeaponType)).Cast<WeaponType>()){
        weaponAllNum.Add(type, weaponVOs.weapons.Count(weapon => weapon.weapon_type == type));
        weaponHoldNum.Add(type, heldWeapons.Count(weapon => weapon.weapon_type == type));
      }

      // レアリティの表のデータを作成
      var rarityAllNum = new Dictionary<int, int>();
      var rarityHoldNum = new Dictionary<int, int>();
      // Counts rarities 1 to 5, but only 3, 4 and 5 have gauges, so the counts for 1 and 2 are
      // built and never read.
      foreach(int rarity in Enumerable.Range(1,5)){
        rarityAllNum.Add(rarity, weaponVOs.weapons.Count(weapon => weapon.rarity_type == rarity));
        rarityHoldNum.Add(rarity, heldWeapons.Count(weapon => weapon.rarity_type == rarity));
      }

      swordGauge.Init(weaponAllNum[WeaponType.Sword], weaponHoldNum[WeaponType.Sword]);
      spearGauge.Init(weaponAllNum[WeaponType.Spear], weaponHoldNum[WeaponType.Spear]);
      axeGauge.Init(weaponAllNum[WeaponType.Axe], weaponHoldNum[WeaponType.Axe]);
      bowGauge.Init(weaponAllNum[WeaponType.Bow], weaponHoldNum[WeaponType.Bow]);
      magicGauge.Init(weaponAllNum[WeaponType.Magic], weaponHoldNum[WeaponType.Magic]);
      healGauge.Init(weaponAllNum[WeaponType.Heal], weaponHoldNum[WeaponType.Heal]);
      rarity03Gauge.Init(rarityAllNum[3],rarityHoldNum[3]);
      rarity04Gauge.Init(rarityAllNum[4],rarityHoldNum[4]);
      rarity05Gauge.Init(rarityAllNum[5],rarityHoldNum[5]);
    }
    /// <summary>
    /// CatalogWeaponsView calls this after the achievement panel's show animation, so the gauges
    /// animate each time the panel returns.
    /// </summary>
    public void ChildrenAnimation() {
      swordGauge.StartAniamtion();
      spearGauge.StartAniamtion();
      axeGauge.StartAniamtion();
      bowGauge.StartAniamtion();
      magicGauge.StartAniamtion();
      healGauge.StartAniamtion();
      rarity03Gauge.StartAniamtion();
      rarity04Gauge.StartAniamtion();
      rarity05Gauge.StartAniamtion();
    }
  }
}
