/*
 * Index response for the dungeon selection screen: tabs, regions, dungeons, items, the player and
 * the skip ticket item.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
    [Serializable]
    public class DungeonTabListVO : BaseVO
    {
        public List<DungeonTabVO> dungeon_tabs;
        public List<RegionVO> regions;
        public List<DungeonVO> dungeons;
        public List<ItemVO> items;
        public PlayerVO player;
        public ItemVO dungeon_skip_ticket;
    }

    [Serializable]
    public class DungeonTabVO : BaseVO
    {
        public int code;
        public string name;
        public string description;
        public string graphic;
        public bool region_flg;
        public int list_order;
        public int num;
        public bool selectable_flg;

        /// <summary>
        /// Built on every read from graphic; for example, graphic "event01" gives
        /// "/game_images/dungeon_tabs/event01.png".
        /// </summary>
        public string bannar_path
        {
            get { return "/game_images/dungeon_tabs/" + graphic + ".png"; }
        }
    }
}
