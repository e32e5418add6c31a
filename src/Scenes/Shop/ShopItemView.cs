/*
 * Drives the shop item list and its category tabs. Init wires each tab toggle to refilter the
 * list. ShowShopItemList builds a ShopItemInfo for each available item, decides which tabs to
 * show, recolours the tab labels and shows the list filtered by the selected tab. Tabs are matched
 * to categories by position: index i in the toggle list is cast to ShopItemVO.TabType, so the list
 * order must follow that enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Shop
{
	// 商品一覧
	public class ShopItemView : Core.BaseScript
	{
		[SerializeField]
		ShopItemListView shopItemListView;

		[SerializeField]
		ToggleGroup productTypeToggleGroup;

		[SerializeField]
		Shared.DynamicToggle packToggle;

		[SerializeField]
		Shared.DynamicToggle unitToggle;

		[SerializeField]
		Shared.DynamicToggle avatarToggle;

		[SerializeField]
		Shared.DynamicToggle weaponToggle;

		[SerializeField]
		Shared.DynamicToggle itemToggle;

        [SerializeField]
        Shared.DynamicToggle gardenObjectToggle;

		SceneAssets assets;
		Action<ShopItemInfo> onClickCell;

		List<Shared.DynamicToggle> dynamicToggles
		{
			// A new list is built on each access, in the order that maps to TabType values.
			get { return new List<Shared.DynamicToggle> (){ packToggle, unitToggle, avatarToggle, weaponToggle, itemToggle, gardenObjectToggle}; }
		}

		public void Init(SceneAssets assets, Action<ShopItemInfo> onClickCell)
		{
			this.assets = assets;
			this.onClickCell = onClickCell;

			// Shows an empty list first so a stored list exists before any toggle listener filters
			// it.
			shopItemListView.Show (new List<ShopItemInfo> (), ShopItemVO.TabType.None, true);
			packToggle.toggle.SetListener((bool isOn) => {
				// isOn is passed as scrollTop, so only the toggle being turned on scrolls the list
				// to the top.
				OnToggle();
				shopItemListView.ShowShopItems (isOn, ShopItemVO.TabType.Pack);
			});
			unitToggle.toggle.SetListener ((bool isOn) => {
				OnToggle();
				shopItemListView.ShowShopItems (isOn, ShopItemVO.TabType.Unit);
			});
			avatarToggle.toggle.SetListener ((bool isOn) => {
				OnToggle();
				shopItemListView.ShowShopItems (isOn, ShopItemVO.TabType.Avatar);
			});
			weaponToggle.toggle.SetListener ((bool isOn) => {
				OnToggle();
				shopItemListView.ShowShopItems (isOn, ShopItemVO.TabType.Weapon);
			});
			itemToggle.toggle.SetListener ((bool isOn) => {
				OnToggle();
				shopItemListView.ShowShopItems (isOn, ShopItemVO.TabType.Item);
			});
            gardenObjectToggle.toggle.SetListener ((bool isOn) => {
                OnToggle();
                shopItemListView.ShowShopItems (isOn, ShopItemVO.TabType.Garden);
            });
		}

        public void ShowShopItemList(ShopVO shopVO, bool resetTab, bool scrollTop = true)
        {
            // Order matters here: the toggles are set first, the labels are recoloured from that
            // state, and ActiveTabType then reads it to filter the new list.
            ShowToggle(shopVO, resetTab);
            OnToggle ();
            shopItemListView.Show(shopVO.AvailableItems.Select(shopItemVO => new ShopItemInfo(shopItemVO, shopVO, assets, onClickCell)).ToList(), ActiveTabType(), scrollTop);

			SetActive (true);
		}

		void SetDefaultToggle ()
		{
			for (int i = 0; i < dynamicToggles.Count; i++)
			{
				dynamicToggles [i].toggle.isOn = (i == 0);
			}
		}

		void ShowToggle (ShopVO shopVO, bool resetTab)
		{
			var typeList = shopVO.shop_items
				.GroupBy (shopItem => shopItem.tabType)
				.ToDictionary (e => e.Key, e => e);

            // Tabs are grouped over all shop_items, not only available ones. All tabs are hidden
            // for daily shops and for shops whose items fall into fewer than two tabs.
            if (typeList.Keys.Count < 2 || shopVO.currency_type == ShopVO.CurrencyType.DailyShop) {
				foreach (var target in dynamicToggles) {
					target.toggle.gameObject.SetActive (false);
				}
			} else {
				var activeToggles = new List<Shared.DynamicToggle>();
				for (int i = 0; i < dynamicToggles.Count; i++) {
					var toggle = dynamicToggles [i].toggle;
					if (typeList.ContainsKey ((ShopItemVO.TabType)i)) {
						toggle.gameObject.SetActive (true);
						activeToggles.Add (dynamicToggles[i]);
					} else {
						toggle.isOn = false;
						toggle.gameObject.SetActive (false);
					}
				}

				// Selection resets to the first visible tab when resetTab is set or when no
				// visible tab is on; otherwise the earlier choice is kept.
				if (resetTab || !activeToggles.Any (toggle => toggle.toggle.isOn)) {
					foreach (var target in dynamicToggles) {
						target.toggle.isOn = false;
					}
					for (int i = 0; i < activeToggles.Count; i++) {
						activeToggles [i].toggle.isOn = (i == 0);
					}
				}

				var count = activeToggles.Count;
				for (int i = 0; i < activeToggles.Count; i++) {
					// Each visible tab receives its position among the visible tabs and their
					// total count.
					activeToggles [i].SetIndex (i, count);
				}
			}
		}

		void OnToggle ()
		{
			foreach (var toggle in dynamicToggles) {
				if (toggle.toggle.isOn) {
					toggle.gameObject.FindDeep<Image> ("Label").color = Color.white;
				} else {
					toggle.gameObject.FindDeep<Image> ("Label").color = 0x323232ffu.ToColor ();
				}
			}
		}

		ShopItemVO.TabType ActiveTabType()
		{
			for (int i = 0; i < dynamicToggles.Count; i++) {
				var toggle = dynamicToggles [i].toggle;
				// A toggle must be both active and on, because hidden tabs can keep isOn; with
				// every tab hidden, None is returned and the whole list shows.
				if (toggle.IsActive() && toggle.isOn) {
					return (ShopItemVO.TabType)i;
				}
			}
			return ShopItemVO.TabType.None;
		}
	}
}
