/*
 * Lays out a unit's avatars as a scrolling table of 146-unit-high rows, colNum avatars per row,
 * and tracks which slot is picked. Init must run before Show, which splits the list into rows and
 * refreshes the cells. Focus clears every slot's frame and every avatar's selected flag before
 * marking the clicked one, so only one avatar stays selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Core.VO;
using UnityEngine;

namespace Scenes.Garden
{
    public class AvatarListParentView : TableViewController<AvatarListInfo>
    {
        protected override float CellHeightAtIndex(int index)
        {
            return 146;
        }

        public void Init(GardenUnitVO unitVO, List<GardenAvatarVO> vos, int colNum, GardenAssets assets, Action<AvatarSelectItem> onClick)
        {
            this.unitVO = unitVO;
            this.vos = vos;
            // A choice left from an earlier opening is cleared, so no slot shows as picked.
            vos.ForEach(vo => vo.selected = false);
            this.colNum = colNum;
            this.assets = assets;
            this.onClick = onClick;
        }

        public void Show()
        {
            // Each index is divided by colNum to find its row. With colNum 6 and 14 avatars,
            // indexes 0 to 5, 6 to 11 and 12 to 13 give rows of 6, 6 and 2.
            var avatarRows = vos
                .Select((vo, i) => new { vo, i })
                .GroupBy(v => v.i / colNum)
                .Select(g => g.Select(v => v.vo).ToList())
                .ToList();

            tableData = 
                avatarRows.Select(avatarVOs => new AvatarListInfo(unitVO, avatarVOs, assets, onClick)).ToList();

            UpdateContents(true);
        }

        List<AvatarSelectItem> GetAllItems()
        {
            // Gathers the slots of every built cell, treating each cell as an AvatarListChildView.
            return cells.SelectMany(cell => (cell as AvatarListChildView).GetItems()).ToList();
        }

        public void Focus(AvatarSelectItem item)
        {
            UnFocusAll();
            item.Focus();
            item.avatarVO.selected = true;
        }

        void UnFocusAll()
        {
            GetAllItems().ForEach(item => item.UnFocus());
            vos.ForEach(vo =>
            {
                vo.selected = false;
            });
        }

        GardenUnitVO unitVO;
        List<GardenAvatarVO> vos;
        int colNum;
        GardenAssets assets;
        Action<AvatarSelectItem> onClick;
    }
}
