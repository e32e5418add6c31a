/*
 * Lays out items as table rows of colNum cells. Show filters the stored list by the condition
 * flags and records the shown ids for IsDisplay. It splits the result into rows, looks up each
 * icon by its path, and gives every row the selection and the callbacks before setting the table
 * data. UpdateItemVOs swaps the list without redrawing, so the change appears at the next Show.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Shared;
using UnityEngine.Events;

namespace Scenes.Item
{
    public class ItemListParentView : TableViewController<ItemListInfo>
    {
        List<ItemVO> itemVOs;
        int colNum;
        SceneAssets assets;
        public UnityAction<ItemCellView> onInit;
        public UnityAction<ItemCellView> onClick;
        public UnityAction<ItemCellView> onLongTap;

        // 表示しているアイテムのリスト。存在しなきゃ表示しようにも出来ないのでbooleanではなくリストで表す。
        List<int> displayItemIds;

        protected override float CellHeightAtIndex(int index)
        {
            return 170.0f;
        }

        /// <summary>
        /// Call this before Show, which reads all three fields. colNum must be above zero because
        /// Show divides by it.
        /// </summary>
        public void Init(List<ItemVO> itemVOs, int colNum, SceneAssets assets)
        {
            this.itemVOs = itemVOs;
            this.colNum = colNum;
            this.assets = assets;
        }

        /// <summary>
        /// クラス外から再表示せずにアイテム配列だけ更新する用のメソッド
        /// </summary>
        /// <param name="itemVOs">アイテム配列</param>
        public void UpdateItemVOs(List<ItemVO> itemVOs)
        {
            this.itemVOs = itemVOs;
        }

        // ItemListChildViewのUpdateContentに渡すデータを作る。アイテムが存在しなくてもデータが作られる。
        public void Show(ItemListConditionInfo conditionInfo, ItemVO selectedItemVO)
        {
            var filteredItemVOs = FilteredItemVOs(conditionInfo);

            // 表示しているアイテムのリスト
            displayItemIds = new List<int>();
            foreach (var item in filteredItemVOs)
            {
                displayItemIds.Add(item.id);
            }

            // For example, with colNum 3 and five items, positions 0 to 2 get key 0 and positions
            // 3 to 4 get key 1. The rows then hold three and two items in their original order.
            var list = filteredItemVOs
                // セルに使用するインデックス番号を配列の要素ごとに追加(vはデータで、iはcolNumをかける前のindexと一致)
                .Select((v, i) => new { v, i })
                // 2つ数字を取って一つにまとめる（リストにはする）i/colNumは整数でしかないので丸められて2つ数字が取れます。
                .GroupBy(v => v.i / colNum)
                // リストのリストへ変換
                .Select(g => g.Select(v => v.v).ToList())
                .ToList();

            // ItemListInfoに変換
            var dataSet = new List<ItemListInfo>();

            foreach (var items in list)
            {
                var icons = new List<UnityEngine.Sprite>();
                foreach (var item in items)
                {
                    icons.Add(assets.Find<UnityEngine.Sprite>(item.icon_path));
                }
                var inf = new ItemListInfo(items, icons);
                inf.selectedItemVO = selectedItemVO;
                inf.onInit = this.onInit;
                inf.onClick = this.onClick;
                inf.onLongTap = this.onLongTap;
                dataSet.Add(inf);
            }

            this.tableData = dataSet;
            
            // A null selection passes true to UpdateContents and a selection passes false; the
            // base table decides what the flag does.
            if (selectedItemVO == null)
            {
                UpdateContents(true);
            }
            else UpdateContents(false);
        }

        // 特定のアイテムが表示されているかどうか
        public bool IsDisplay(ItemVO selectedItemVO)
        {
            // Show must have run first, since displayItemIds is set only there. A null item is
            // checked as id 0.
            int id = selectedItemVO != null ? selectedItemVO.id : 0;
            return displayItemIds.Contains(id);
        }

        /// <summary>
        /// Starts from the full list and drops each item type whose flag is off. With all flags on,
        /// the list comes back unchanged.
        /// </summary>
        List<ItemVO> FilteredItemVOs(ItemListConditionInfo conditionInfo)
        {
            // 全条件パターンを書いてみよう
            var items = itemVOs;
            if (!conditionInfo.attrTypeRock)
            {
                items = RemoveExceptItemVOs(items, (ItemVO i) => i.item_type == ItemType.UnitExpRock);
            }
            if (!conditionInfo.attrTypeScissors)
            {
                items = RemoveExceptItemVOs(items, (ItemVO i) => i.item_type == ItemType.UnitExpScissors);
            }
            if (!conditionInfo.attrTypePaper)
            {
                items = RemoveExceptItemVOs(items, (ItemVO i) => i.item_type == ItemType.UnitExpPaper);
            }

            return items;
        }

        List<ItemVO> RemoveExceptItemVOs(List<ItemVO> targets, System.Func<ItemVO, bool> whereCondition)
        {
            // 条件を満たしたリストを作成し
            var removeItemVOsList = itemVOs.Where(whereCondition).ToList();
            // Except runs only when something matched, and it also removes duplicate entries from
            // targets. When nothing matches, targets is returned as it was.
            if (removeItemVOsList.Count > 0)
            {
                targets = targets.Except(removeItemVOsList).ToList();
            }

            return targets;
        }
    }
}
