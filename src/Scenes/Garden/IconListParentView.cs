/*
 * Scrolling icon list that arranges items into rows of colNum cells. Init stores the items, column
 * count and callbacks. Show applies the filter, which keeps everything when none is set, cuts the
 * result into rows, builds one IconListInfo per row and redraws. UpdateVisibleContents redraws the
 * current rows without rebuilding them or scrolling.
 */
using Core.VO;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scenes.Garden
{
    public class IconListParentView : TableViewController<IconListInfo>
    {
        /// <summary>
        /// Every row uses this one height.
        /// </summary>
        public float cellHeight = 200;

        List<GardenItemVO> items;
        int colNum;
        GardenVO gardenVO;
        GardenAssets assets;
        Action<GardenSelectItem> onClick;
        Action<GardenSelectItem> onSubClick;
        /// <summary>
        /// Public filter for callers to narrow the list; when null, Show uses DefaultFilter, and it
        /// is cleared on destroy.
        /// </summary>
        public Func<GardenItemVO, bool> filter;

        protected override float CellHeightAtIndex(int index)
        {
            return cellHeight;
        }

        public void Init(GardenVO gardenVO, List<GardenItemVO> items, int colNum, GardenAssets assets, Action<GardenSelectItem> onClick, Action<GardenSelectItem> onSubClick = null)
        {
            this.gardenVO = gardenVO;
            this.items = items;
            this.colNum = colNum;
            this.assets = assets;
            this.onClick = onClick;
            this.onSubClick = onSubClick;
        }

        public void Show(bool scrollTop = true)
        {
            Func<GardenItemVO, bool> filter = this.filter ?? DefaultFilter;
            // The index is taken after filtering, and integer division by colNum assigns rows.
            // Example: 10 items with colNum 4 give rows of 4, 4 and 2.
            var groups =
                from v in items.Where(filter).Select((v, i) => new { v, i })
                group v by v.i / colNum into g
                select g.Select(v => v.v).ToList();

            tableData = groups.Select(i => new IconListInfo(gardenVO, i, assets, onClick, onSubClick)).ToList();
            UpdateContents(scrollTop);
        }

        static bool DefaultFilter(GardenItemVO vo)
        {
            return true;
        }

        public void UpdateVisibleContents()
        {
            UpdateContents(false);
        }

        void OnDestroy()
        {
            this.filter = null;
        }
    }
}
