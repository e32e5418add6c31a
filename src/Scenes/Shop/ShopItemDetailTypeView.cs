/*
 * Base for the type-specific detail panels. Init stores the scene and the purchase and back
 * callbacks. Show then fills the fields every item type shares (name, icon, price, required count,
 * remaining count, period, warning) and calls the subclass's ShowContents last. GetNum supplies
 * the purchase quantity, which decides whether the purchase button is enabled and is also the
 * count handed to the purchase callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
	public abstract class ShopItemDetailTypeView: Core.BaseScript
	{
		[SerializeField]
		protected Core.RewardCellView reward;

		[SerializeField]
		protected Text shopItemName;

		[SerializeField]
		protected Text description;

		[SerializeField]
		protected GameObject period;

		[SerializeField]
		protected GameObject remainNum;

		[SerializeField]
		protected ResourceView resourceView;

		[SerializeField]
		protected Text warning;

		[SerializeField]
		protected Button backButton;

		[SerializeField]
		protected Button purchaseButton;

		protected ShopScene scene;
		protected ShopItemInfo itemData;
		protected Action<ShopItemInfo, int> onClickPurchase;
		protected Action onClickBack;

		// 実際に表示内容をいれていくところ
		protected abstract void ShowContents();

		public void Init (ShopScene scene, Action<ShopItemInfo, int> onClickPurchase, Action onClickBack)
		{
			this.scene = scene;
			this.onClickPurchase = onClickPurchase;
			this.onClickBack = onClickBack;
		}

		public void Show (ShopItemInfo itemData)
		{
			SetActive (true);
            // itemData must be stored before anything reads it, because GetNum, the button
            // handlers and ShowContents all depend on it.
            this.itemData = itemData;
            shopItemName.text = itemData.shopItem.name;
            backButton.SetListener (OnClickBack);
            purchaseButton.SetInteractable (itemData.IsEnough (GetNum ()));
			purchaseButton.SetListener(OnClickPurchase);

			ShopUtil.ShowIcon (reward, itemData);
			resourceView.ShowPrice (itemData);
			resourceView.ShowNeedNum (itemData, GetNum (), null);
			ShopUtil.ShowRemainNum (remainNum, itemData);
			ShopUtil.ShowPeriod (period, itemData.shopItem.period);
			// The warning line appears only when warning_text differs from the empty string.
			if (itemData.shopItem.warning_text != string.Empty) {
				warning.text = itemData.shopItem.warning_text;
				warning.SetActive (true);
			} else {
				warning.SetActive (false);
			}
			ShowContents ();
		}

		public void Hide()
		{
			SetActive (false);
		}

        protected abstract int GetNum ();

		protected void OnClickPurchase()
		{
			onClickPurchase (itemData, GetNum());
		}

		protected void OnClickBack()
		{
			onClickBack ();
		}

	}
}
