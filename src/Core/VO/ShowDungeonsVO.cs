/*
 * Response that opens the dungeon screen on a chosen tab and region, resolving the selected tab
 * and region from codes on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.VO
{
    [Serializable]
    public class ShowDungeonsVO : BaseVO
    {
        public bool multi_flg;
        public List<DungeonTabVO> dungeon_tabs;
        public int dungeon_tab_code;
        public List<RegionVO> regions;
        public int region_code;
        public List<DungeonVO> dungeons;
        public List<ItemVO> items;
        public PlayerVO player;
        public ItemVO dungeon_skip_ticket;

        private DungeonTabVO _dungeon_tab;

        /// <summary>
        /// On first read, looks up the tab whose code equals dungeon_tab_code and caches it; a miss
        /// stays null and is searched again on the next read.
        /// </summary>
        public DungeonTabVO dungeon_tab
        {
            get
            {
                if (_dungeon_tab != null) { return _dungeon_tab; }

                _dungeon_tab = dungeon_tabs.Find(tab => tab.code == dungeon_tab_code);
                return _dungeon_tab;
            }
        }

        private RegionVO _region;

        public RegionVO region
        {
            get
            {
                // A region is resolved only when the current tab uses regions; otherwise the
                // cached field is returned, which stays null unless set earlier.
                if (!dungeon_tab.region_flg || _region != null) { return _region; }

                _region = regions.Find(r => r.code == region_code);
                return _region;
            }
        }
    }
}
