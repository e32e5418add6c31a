/*
 * Shows one required item in the confirm dialog: its icon, name, owned count and required count.
 * PutItem stores the scene and icon, then fills the item cell and the name. ShowEmptyItem blanks a
 * slot that has no item. Clicking a dungeon item opens an ItemDungeonListWindow built from the
 * prefab.
 */
using Core;
using Core.VO;
using Scenes.Item;
using Shared;
using Shared.Modal;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
    public class UnitCustomRequireItemView : BaseScript
    {
        [SerializeField] Number itemNum;
        [SerializeField] Number requireItemNum;
        [SerializeField] ItemCellView itemCellView;
        [SerializeField] GameObject nameGroup;
        [SerializeField] Text itemName;
        [SerializeField] GameObject itemDungeonListPrefab;

        UnitScene scene;
        Sprite itemIcon;

        public void PutItem(ItemVO customItemVO, Sprite sprite, UnitScene scene, int num)
        {
            this.scene = scene;
            itemIcon = sprite;
            ShowItem(customItemVO, num);
            ShowItemName(customItemVO.name);
        }

        private void ShowItem(ItemVO customItemVO, int num)
        {
            // This writes the owned count into the passed required-item VO, so the cell displays
            // how many the player has.
            customItemVO.num = num;
            itemCellView.SetData(customItemVO, itemIcon, false, null, OnClickItem);
            itemCellView.SetNotActivateClickEvent();
            itemCellView.ShowIcon();
            itemNum.SetActive(true);

            // Enough means owned is at least required. For example, 3 owned against 3 required
            // activates the cell, while 2 against 3 leaves it inactive with the count in the
            // shortfall color.
            if (HasEnoughNum(num, customItemVO.required_num))
            {
                itemCellView.Activate(true);
                itemNum.SetNum(customItemVO.num, 0x323232ff, 0);
            }
            else
            {
                itemCellView.Activate(false);
                itemNum.SetNum(customItemVO.num, 0xf13333ff, 0);
            }

            // The required count always uses the normal color, whatever the player holds.
            requireItemNum.SetNum(customItemVO.required_num, 0x323232ff, 0);
        }

        private void OnClickItem(ItemCellView cell)
        {
            // Clicks on items that are not dungeon items are ignored.
            if (!cell.itemVO.is_dungeon_item) return;

            scene.cri.Play(2);
            var dialog = BaseWindow.BuildFromPrefab<ItemDungeonListWindow>(itemDungeonListPrefab);
            dialog.Open(cell.itemVO, itemIcon, scene.cri);
        }

        private void ShowItemName(string itemName)
        {
            nameGroup.SetActive(true);
            this.itemName.text = itemName;
        }

        private bool HasEnoughNum(int num, int requireNum) => num >= requireNum;

        public void ShowEmptyItem()
        {
            itemNum.SetActive(false);
            nameGroup.SetActive(false);
            itemCellView.HideInfo();
            itemCellView.Activate(false);
        }
    }
}
