/*
 * Carries one row of item cells: the items and their icons at the same positions, the selected
 * item and the cell callbacks.
 */
using System.Collections.Generic;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.Item
{
    /// <summary>
    /// 長いのでいっそデータクラスにしてみる
    /// </summary>
    public class ItemListInfo
    {
        public List<ItemVO> items;
        public List<Sprite> icons;

        // フォーカスの更新のために必要な情報
        public ItemVO selectedItemVO;
        public UnityAction<ItemCellView> onInit;
        public UnityAction<ItemCellView> onClick;
        public UnityAction<ItemCellView> onLongTap;

        /// <summary>
        /// Returns 0 when nothing is selected.
        /// </summary>
        public int SelectedItemId
        {
            get { return selectedItemVO != null ? selectedItemVO.id : 0; }
        }

        public ItemListInfo(List<ItemVO> items, List<Sprite> icons)
        {
            this.items = items;
            this.icons = icons;
        }
    }
}
