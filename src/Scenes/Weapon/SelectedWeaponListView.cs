/*
 * Orders a weapon list by the chosen sort key and direction, cuts it into rows of a fixed column
 * count, and hands those rows to the table view base class for display. Init stores the weapons,
 * the column count and the scene assets, and it must run before Show, which reads all three. Show
 * rebuilds tableData from scratch on every call, so each change of condition replaces every row.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Scenes.Weapon
{
    public class SelectedWeaponListView : TableViewController<WeaponListInfo>
    {
        [HideInInspector] public List<WeaponVO> weaponVOs;

        int colNum;
        SceneAssets assets;

        /// <summary>
        /// Every row gets the same height of 116, whatever its index or how many weapons it holds.
        /// </summary>
        protected override float CellHeightAtIndex(int index)
        {
            return 116.0f;
        }

        public void Init(List<WeaponVO> weaponVOs, int colNum, SceneAssets assets)
        {
            this.weaponVOs = weaponVOs;
            this.colNum = colNum;
            this.assets = assets;
        }

        public void Show(WeaponListConditionInfo conditionInfo, bool scrollTop, int selectedId = 0)
        {
            var orderedWeaponVOs = OrderedWeaponVOs(weaponVOs, conditionInfo);
            var dividedWeaponVOses = DivideList(orderedWeaponVOs, colNum);

            // Each row gets its own WeaponListInfo carrying the shared sort type and assets. An
            // empty int list, 0 and false fill the remaining constructor arguments.
            tableData = dividedWeaponVOses.Select(weaponList =>
                new WeaponListInfo(weaponList, conditionInfo.sortType, new List<int>(), assets, 0, false)).ToList();

            UpdateContents(scrollTop);
        }

        /// <summary>
        /// Rows are grouped by integer division of each item's position, so 7 weapons with
        /// divideNum 3 give rows of 3, 3 and 1. An empty source gives no rows, and a divideNum of 0
        /// throws DivideByZeroException once the query runs.
        /// </summary>
        List<List<WeaponVO>> DivideList(List<WeaponVO> srcList, int divideNum)
        {
            return srcList.Select((v, i) => new {v, i})
                .GroupBy(v => v.i / divideNum)
                .Select(g => g.Select(v => v.v).ToList())
                .ToList();
        }

        /// <summary>
        /// Picks four key selectors for each sort type: the first is the main key and the rest
        /// break ties. Types with no case of their own use the default set, led by level and then
        /// rarity.
        /// </summary>
        List<WeaponVO> OrderedWeaponVOs(List<WeaponVO> targets, WeaponListConditionInfo conditionInfo)
        {
            System.Func<WeaponVO, int> f1, f2, f3, f4;
            switch (conditionInfo.sortType)
            {
                case SortType.Level: //レベル順
                    f1 = w => w.level;
                    f2 = w => w.exp;
                    f3 = w => w.rarity_type;
                    f4 = w => w.id;
                    break;
                case SortType.Rarity: // レアリティ順
                    f1 = w => w.rarity_type;
                    f2 = w => w.level;
                    f3 = w => w.exp;
                    f4 = w => w.id;
                    break;
                case SortType.Id: //入手順
                    f1 = w => w.id;
                    f2 = w => w.level;
                    f3 = w => w.exp;
                    f4 = w => w.rarity_type;
                    break;
                case SortType.Equip: //装備中
                    f1 = w => w.inDeckInt;
                    f2 = w => w.level;
                    f3 = w => w.id;
                    f4 = w => w.exp;
                    break;
                case SortType.Evolve: //  限界突破順
                    f1 = w => w.evolved_num;
                    f2 = w => w.level;
                    f3 = w => w.id;
                    f4 = w => w.exp;
                    break;
                case SortType.Enhance: // 精錬度順
                    f1 = w => w.enhance_rank;
                    f2 = w => w.level;
                    f3 = w => w.id;
                    f4 = w => w.exp;
                    break;
                case SortType.Hp: //HP
                    f1 = w => w.hp;
                    f2 = w => w.level;
                    f3 = w => w.exp;
                    f4 = w => w.id;
                    break;
                case SortType.Power: // 攻撃力
                    f1 = w => w.power;
                    f2 = w => w.level;
                    f3 = w => w.exp;
                    f4 = w => w.id;
                    break;
                default:
                    f1 = w => w.level;
                    f2 = w => w.rarity_type;
                    f3 = w => w.exp;
                    f4 = w => w.id;
                    break;
            }

            // Any order type other than Asc takes the descending branch.
            if (conditionInfo.orderType == OrderType.Asc)
            {
                return targets.OrderBy(f1)
                    .ThenBy(f2)
                    .ThenBy(f3)
                    .ThenBy(f4)
                    .ToList();
            }
            else
            {
                // The first three keys descend but the last one ascends. For a descending Level
                // sort, two weapons with equal level, exp and rarity list the lower id first.
                return targets.OrderByDescending(f1)
                    .ThenByDescending(f2)
                    .ThenByDescending(f3)
                    .ThenBy(f4)
                    .ToList();
            }
        }
    }
}
