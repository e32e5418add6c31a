/*
 * Shows one required enhance item: its cell and name, with the cell active only when the held
 * count covers the required count. ShowEmptyItem gives the empty variant.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Item;
using Shared;

namespace Scenes.Weapon
{
	public class WeaponEnhanceRequireItemView : BaseScript
	{
		[SerializeField]
		private Number itemNum;

		[SerializeField]
		private ItemCellView itemCellView;

		[SerializeField]
		private Text itemName;

		private int num;

		public void PutItem(ItemVO enhanceItemVO, Sprite sprite, int num)
		{
			this.num = num;
			ShowItem(enhanceItemVO, sprite);
			ShowItemName(enhanceItemVO.name);
		}

		void ShowItem(ItemVO enhanceItemVO, Sprite sprite)
		{
			// The passed VO's num is overwritten with required_num before the cell shows it, so
			// the caller's master item is changed.
			enhanceItemVO.num = enhanceItemVO.required_num;
			itemCellView.SetData(
				enhanceItemVO,
				sprite,
				true
			);
			// Holding 3 of 5 required deactivates the cell and shows 3 with the extra SetNum
			// argument; holding 5 or more activates it.
			if (HasEnoughNum(num, enhanceItemVO.required_num))
			{
				itemCellView.Activate(true);
				itemNum.SetNum(num);
			}
			else
			{
				itemCellView.Activate(false);
				itemNum.SetNum(num, 0xF13333FFu);
			}
		}

		void ShowItemName(string itemName)
		{
			this.itemName.gameObject.SetActive(true);
			this.itemName.text = itemName;
		}

		private bool HasEnoughNum(int num, int requireNum)
		{
			return num >= requireNum;
		}

		public void ShowEmptyItem()
		{
			itemName.gameObject.SetActive(false);
			itemCellView.HideInfo();
			itemCellView.Activate(false);
		}
	}
}
