/*
 * Pairs a dungeon with the callback its table row calls on click, passing that dungeon back.
 */
using System;
using Core.VO;

namespace Scenes.Item
{
    public class ItemDungeonInfo
    {
        public DungeonVO vo;
        public Action<DungeonVO> onClickCell;
        
        public ItemDungeonInfo(DungeonVO vo, Action<DungeonVO> onClickCell)
        {
            this.vo = vo;
            this.onClickCell = onClickCell;
        }
    }
}
