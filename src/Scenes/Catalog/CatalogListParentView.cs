/*
 * Builds the rows of a catalog grid from a list of units. Show filters the stored units by the
 * on/off flags in a UnitListConditionInfo, then sorts them by four keys picked from its sort type.
 * It records the displayed ids and cuts the ordered list into rows of colNum units. Each row is
 * wrapped in a CatalogListInfo with its face icon sprites and the two callbacks. Init must run
 * before Show, since Show reads the units, column count and assets that Init stores. IsDisplay
 * answers from the ids of the last Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Scenes.Unit;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogListParentView : TableViewController<CatalogListInfo>
    {
        /// <summary>
        /// Source list for every Show, replaced by Init or UpdateUnitVOs; filtering works on a
        /// copy, so this list is not changed in place.
        /// </summary>
        private List<UnitVO> unitVOs;
        /// <summary>
        /// Units per row; must be positive, because Show divides indexes by it and a zero throws
        /// DivideByZeroException.
        /// </summary>
        private int colNum;
        private SceneAssets assets;
        /// <summary>
        /// Passed as-is to every row that Show builds; reassigning it later affects only rows built
        /// by later Show calls.
        /// </summary>
        public UnityAction<CatalogUnitCellView> onInit;
        public UnityAction<CatalogUnitCellView> onClick;
        /// <summary>
        /// Ids of the units in the last Show, in display order; null until Show first runs.
        /// </summary>
        private List<int> displayUnitIds;

        /// <summary>
        /// Every row has the same height, whatever its index.
        /// </summary>
        protected override float CellHeightAtIndex(int index)
        {
            const float height = 150f;    // Scriptで本来指定すべきだが今回は固定の為直接入力
            return height;
        }

        public void Init(List<UnitVO> units, int colNum, SceneAssets assets, UnityAction<CatalogUnitCellView> onInit = null, UnityAction<CatalogUnitCellView> onClick = null)
        {
            unitVOs = units;
            this.colNum = colNum;
            this.assets = assets;
            this.onInit = onInit;
            this.onClick = onClick;
        }

        /// <summary>
        /// Only swaps the source; nothing is redrawn until the next Show.
        /// </summary>
        public void UpdateUnitVOs(List<UnitVO> unitVOs)
        {
            this.unitVOs = unitVOs;
        }
        
        public void Show(UnitListConditionInfo conditionInfo)
        {
            var filteredUnitVOs = FilteredUnitVOs(unitVOs, conditionInfo).ToList();
            var orderedResult = OrderedUnitVOs(filteredUnitVOs, conditionInfo);
            displayUnitIds = orderedResult.Select(u => u.id).ToList();
            // Groups by index: with colNum 6 and 14 units, indexes 0–5 form row 0, 6–11 row 1 and
            // 12–13 row 2, so only the last row can be short; GroupBy keeps first-appearance
            // order, so rows stay in sort order.
            var unitGroups = orderedResult.Select((v, i) => new { v, i })
                                        .GroupBy(v => v.i / colNum)
                                        .Select(g => g.Select(v => v.v).ToList())
                                        .ToList();
            tableData = unitGroups.Select(unitList =>
            {
                // Icons line up index by index with unitList, so cell n of the row gets unit n and
                // its sprite.
                var imageList = unitList.Select(u => assets.Find<Sprite>(u.face_icon_path)).ToList();
                return new CatalogListInfo(unitList, imageList, conditionInfo.sortType)
                {
                    onInit = onInit,
                    onClick = onClick
                };
            }).ToList();

            UpdateContents(true);
        }

        // カタログリストに表示されているかどうかチェック
        public bool IsDisplay(UnitVO selectedUnitVO)
        {
            // nullチェック
            var checkId = selectedUnitVO != null ? selectedUnitVO.id : 0;
            // A null unit is checked as id 0, so it counts as displayed only if a shown unit has
            // id 0.
            return displayUnitIds.Contains(checkId);
        }

        private List<UnitVO> FilteredUnitVOs(List<UnitVO> targets, UnitListConditionInfo conditionInfo)
        {
            // Copies the list so RemoveAll leaves the caller's list untouched.
            var result = targets.ToList();

            // A unit survives only if the flags for its attribute, icon and weapon type are all
            // on; the rock, scissors and paper flags govern Red, Blue and Green, and a type with
            // no check here is never removed.
            if (!conditionInfo.attrTypeRock)  result.RemoveAll(u => u.attribute_type == AttrType.Red);
            if (!conditionInfo.attrTypeScissors)  result.RemoveAll(u => u.attribute_type == AttrType.Blue);
            if (!conditionInfo.attrTypePaper) result.RemoveAll(u => u.attribute_type == AttrType.Green);
            if (!conditionInfo.iconTypeAttack)  result.RemoveAll(u => u.icon_type == IconType.Attack);
            if (!conditionInfo.iconTypeBuff)  result.RemoveAll(u => u.icon_type == IconType.Buff);
            if (!conditionInfo.iconTypeDebuff)  result.RemoveAll(u => u.icon_type == IconType.Debuff);
            if (!conditionInfo.iconTypeHeal) result.RemoveAll(u => u.icon_type == IconType.Heal);
            if (!conditionInfo.weaponTypeSword)  result.RemoveAll(u => u.weapon_type == WeaponType.Sword);
            if (!conditionInfo.weaponTypeSpear)  result.RemoveAll(u => u.weapon_type == WeaponType.Spear);
            if (!conditionInfo.weaponTypeMagic)  result.RemoveAll(u => u.weapon_type == WeaponType.Magic);
            if (!conditionInfo.weaponTypeBow)  result.RemoveAll(u => u.weapon_type == WeaponType.Bow);
            if (!conditionInfo.weaponTypeAxe)  result.RemoveAll(u => u.weapon_type == WeaponType.Axe);
            if (!conditionInfo.weaponTypeHeal)  result.RemoveAll(u => u.weapon_type == WeaponType.Heal);
            return result;
        }

        /// <summary>
        /// ソートを行う
        /// </summary>
        /// <param name="targets"></param>
        /// <param name="conditionInfo"></param>
        /// <returns></returns>
        private List<UnitVO> OrderedUnitVOs(List<UnitVO> targets, UnitListConditionInfo conditionInfo)
        {
            Func<UnitVO, int> keySelector1;
            Func<UnitVO, int> keySelector2;
            Func<UnitVO, int> keySelector3;
            Func<UnitVO, int> keySelector4;
            // Each sort type picks a primary key and three tie-breakers; any type not listed falls
            // to the default of level, rarity, exp, id.
            switch (conditionInfo.sortType)
            {
                case SortType.Level:
                    keySelector1 = u => u.level;
                    keySelector2 = u => u.exp;
                    keySelector3 = u => (int)u.rarity_type;
                    keySelector4 = u => u.id;
                    break;
                case SortType.Rarity:
                    keySelector1 = u => (int)u.rarity_type;
                    keySelector2 = u => u.level;
                    keySelector3 = u => u.exp;
                    keySelector4 = u => u.id;
                    break;
                case SortType.Id:
                    keySelector1 = u => u.id;
                    keySelector2 = u => u.level;
                    keySelector3 = u => u.exp;
                    keySelector4 = u => (int)u.rarity_type;
                    break;
                case SortType.Hp:
                    keySelector1 = u => u.total_hp;
                    keySelector2 = u => u.level;
                    keySelector3 = u => u.exp;
                    keySelector4 = u => u.id;
                    break;
                case SortType.Power:
                    keySelector1 = u => u.total_power;
                    keySelector2 = u => u.level;
                    keySelector3 = u => u.exp;
                    keySelector4 = u => u.id;
                    break;
                case SortType.Code:
                    keySelector1 = u => u.code;
                    keySelector2 = u => (int)u.rarity_type;
                    keySelector3 = u => (int)u.weapon_type;
                    keySelector4 = u => u.id;
                    break;
                default:
                    keySelector1 = u => u.level;
                    keySelector2 = u => (int)u.rarity_type;
                    keySelector3 = u => u.exp;
                    keySelector4 = u => u.id;
                    break;
            }
            if (conditionInfo.orderType == OrderType.Asc)
            {
                return targets.OrderBy(keySelector1).ThenBy(keySelector2).ThenBy(keySelector3).ThenBy(keySelector4).ToList();
            }
            // In descending mode the first three keys go high to low but the fourth stays
            // ascending, so units tied on the first three appear in ascending order of their last
            // key (id for most sort types, rarity for Id).
            return targets.OrderByDescending(keySelector1).ThenByDescending(keySelector2).ThenByDescending(keySelector3).ThenBy(keySelector4).ToList();
        }

    }
}
