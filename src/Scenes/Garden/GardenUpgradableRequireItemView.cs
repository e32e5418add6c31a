/*
 * Shows one required item for a level-up: its icon, name, owned count and required count. When the
 * player is short, the owned count turns red and the cell is deactivated. PutItem stores the scene
 * and icon used later by the click handler, so it must run before the cell can be clicked.
 * ShowEmptyItem blanks an unused slot.
 */
using UnityEngine;
using Scenes.Item;
using Shared.Modal;
using Core.VO;
using UnityEngine.UI;

namespace Scenes.Garden
{
	public class GardenUpgradableRequireItemView : Core.BaseScript
	{
		[SerializeField]
		private Shared.Number itemNum;
		[SerializeField]
		private Shared.Number requireItemNum;
		[SerializeField]
		private ItemCellView itemCellView;
		[SerializeField]
		private Text itemName;

		[SerializeField]
		private GameObject itemDungeonListPrefab;

		private GardenScene scene;
		private Sprite itemIcon;

		public void PutItem(GardenScene scene, ItemVO requireItemVO, Sprite sprite, int num)
		{
			this.scene = scene;
			itemIcon = sprite;
			ShowItem(requireItemVO, num);
			ShowItemName(requireItemVO.name);
		}

		private void ShowItem(ItemVO requireItemVO, int num)
		{
			// Overwrites the required item's num with the owned count, which the cell and itemNum
			// then display.
			requireItemVO.num = num;

			// ここのアイテムは使用反応が不要なので処理が渡ったら空っぽにしている                
			itemCellView.SetData(requireItemVO, itemIcon, false, null, OnClickItem, null);
			itemCellView.SetNotActivateClickEvent();
			itemCellView.ShowIcon();
			itemName.gameObject.SetActive(true);

			// Example: owning 3 of 5 required fails the check, so the cell is inactive and 3 is
			// drawn in red.
			if (HasEnoughNum(num, requireItemVO.required_num))
			{
				itemCellView.Activate(true);
				itemNum.SetNum(requireItemVO.num);
			}
			else
			{
				itemCellView.Activate(false);
				itemNum.SetNum(requireItemVO.num, new Color32(241, 51, 51, 255));
			}

			requireItemNum.SetNum(requireItemVO.required_num);
		}

		private void OnClickItem(ItemCellView cell)
		{
			// Only dungeon items open the list window; clicks on other items are ignored.
			if (!cell.itemVO.is_dungeon_item)
			{
				return;
			}

			scene.source.Play((int)Jalriren.Cri.CriConsts.SeSystem.Dialogue);

			var itemDungeonListWindow = BaseWindow.BuildFromPrefab<ItemDungeonListWindow>(itemDungeonListPrefab);
			itemDungeonListWindow.Open(cell.itemVO, itemIcon, scene.source);
		}

		private void ShowItemName(string itemName)
		{
			this.itemName.gameObject.SetActive(true);
			this.itemName.text = itemName;
		}

		private bool HasEnoughNum(int num, int requireNum)
		{
			return (num >= requireNum);
		}

		public void ShowEmptyItem()
		{
			itemName.gameObject.SetActive(false);
			itemCellView.HideInfo();
			itemCellView.Activate(false);
		}
	}
}
