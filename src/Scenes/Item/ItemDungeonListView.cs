/*
 * Lists dungeons in a table. Init wraps each dungeon together with the shared click callback as a
 * row, stores the rows as table data and redraws. Every row is 120 units tall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Item
{
    public class ItemDungeonListView : TableViewController<ItemDungeonInfo>
    {
        public void Init(List<DungeonVO> dungeons, Action<DungeonVO> onClickCell)
        {
            tableData = dungeons.Select(dungeon => new ItemDungeonInfo(dungeon, onClickCell)).ToList();
            UpdateContents(true);
        }

        protected override float CellHeightAtIndex(int index)
        {
            return 120.0f;
        }

        public void Show()
        {
            this.SetActive(true);
        }

        public void Hide()
        {
            this.SetActive(false);
        }
    }
}
