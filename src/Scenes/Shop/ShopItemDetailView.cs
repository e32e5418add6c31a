/*
 * Hosts the four detail panels for units, avatars, stamps and other items. Init gives each panel
 * the same scene and callbacks and leaves the host hidden. Show then displays the single panel
 * that matches the item's content type and hides the other three.
 */
using System;
using UnityEngine;

namespace Scenes.Shop
{

	// 商品詳細
	public class ShopItemDetailView : Core.BaseScript
	{
		[SerializeField]
		ShopItemDetailTypeUnitView unitView;

		[SerializeField]
		ShopItemDetailTypeAvatarView avatarView;

		[SerializeField]
		ShopItemDetailTypeStampView stampView;

		[SerializeField]
		ShopItemDetailTypeNormalView normalView;

		public void Init (ShopScene scene, Action<ShopItemInfo, int> onClickPurchase, Action onClickBack)
		{
			unitView.Init (scene, onClickPurchase, onClickBack);
			avatarView.Init (scene, onClickPurchase, onClickBack);
			stampView.Init (scene, onClickPurchase, onClickBack);
			normalView.Init (scene, onClickPurchase, onClickBack);

			// Stays hidden until Show is called.
			Hide();
		}

		public void Show (ShopItemInfo itemData)
		{
			SetActive (true);
			switch (itemData.shopItem.content_type) {
			case Core.RewardType.Unit:
				unitView.Show (itemData);
				avatarView.Hide();
				stampView.Hide();
				normalView.Hide();
				break;
			case Core.RewardType.Avatar:
				unitView.Hide();
				avatarView.Show (itemData);
				stampView.Hide();
				normalView.Hide();
				break;
			case Core.RewardType.Stamp:
				unitView.Hide();
				avatarView.Hide();
				stampView.Show (itemData);
				normalView.Hide();
				break;
			// Every content type other than Unit, Avatar and Stamp falls through to the normal
			// panel.
			default:
				unitView.Hide();
				avatarView.Hide();
				stampView.Hide();
				normalView.Show (itemData);
				break;
			}
		}

		public void Hide ()
		{
			SetActive (false);
		}
	}
}
