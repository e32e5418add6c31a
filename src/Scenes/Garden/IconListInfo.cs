/*
 * Data for one list row: up to colNum items plus the garden state, assets and the two tap
 * callbacks that every cell in the row receives. IconListParentView.Show builds one per row.
 */
using Core.VO;
using System;
using System.Collections.Generic;

namespace Scenes.Garden
{
    public class IconListInfo
    {
        public List<GardenItemVO> items;
        public GardenAssets assets;
        public Action<GardenSelectItem> onClick;
        public Action<GardenSelectItem> onSubClick;
        public GardenVO gardenVO;

        public IconListInfo(GardenVO gardenVO, List<GardenItemVO> items, GardenAssets assets, Action<GardenSelectItem> onClick, Action<GardenSelectItem> onSubClick)
        {
            this.gardenVO = gardenVO;
            this.items = items;
            this.assets = assets;
            this.onClick = onClick;
            this.onSubClick = onSubClick;
        }
    }
}
