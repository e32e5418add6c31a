/*
 * Builds the table of dungeon rows. Each DungeonVO becomes a DungeonInfo that shares the same
 * callbacks and multi flag, and the table is then redrawn.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Core.VO.DungeonVO;

namespace Scenes.Dungeon
{
    public class DungeonListView : TableViewController<DungeonInfo>
    {
        public void Init(List<Core.VO.DungeonVO> dungeons, SceneAssets assets, Action<Core.VO.DungeonVO> onClickCell, Action<Core.VO.DungeonVO> onClickDropListButton, bool multi_flg)
        {
            tableData = dungeons.Select(dungeon => new DungeonInfo(dungeon, assets, onClickCell, onClickDropListButton, multi_flg)).ToList();
            UpdateContents(true);
        }

        /// <summary>
        /// Every row has the same fixed height of 120, whatever the dungeon type.
        /// </summary>
        protected override float CellHeightAtIndex(int index)
        {
            return 120;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
