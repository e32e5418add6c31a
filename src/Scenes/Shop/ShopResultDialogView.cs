/*
 * Shows a result popup with the exchanged item's icon and its name and count. A tap on the
 * background or the close button hides the popup again.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Scenes.Shop
{
	public class ShopResultDialogView : Core.BaseScript
	{
		[SerializeField] Button background;
		[SerializeField] RewardCellView reward;
		[SerializeField] Text descriptionText;
		[SerializeField] Button modalButton;
		[SerializeField] Button closeButton;

		public void Show(ShopItemInfo itemData, int num)
		{
			ShopUtil.ShowIcon(reward, itemData);
			descriptionText.text = itemData.shopItem.name + "x" + num + "\nを交換しました。";

			background.SetListener(Hide);
			closeButton.SetListener(Hide);
			SetActive(true);
		}

		public void Hide() {
			SetActive(false);
		}
	}
}
