/*
 * Wraps one shop item with the data needed to price it: the effective currency type, the player's
 * currencies and held items, the scene assets and a click callback. IsEnough decides whether a
 * quantity can be bought; it checks the purchase and possession limits before the per-currency
 * checks. MaxNum returns the largest quantity allowed: the smallest count any charged currency
 * permits, then capped by those same limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;
using Core.VO;

namespace Scenes.Shop
{
	// 商品一覧で一つのセルを構成する情報
	public class ShopItemInfo
	{
        public ShopItemVO shopItem;

		public ShopVO.CurrencyType currencyType;
		public CurrencyVO currencies;
		public List<ItemVO> hasItems;
		public SceneAssets assets;
		public Action<ShopItemInfo> onClickCell;
		public Sprite icon;

		public ShopItemInfo(ShopItemVO shopItem, ShopVO shop, SceneAssets assets, Action<ShopItemInfo> onClickCell)
		{
			this.shopItem = shopItem;
			currencyType = shop.currency_type;
			// In a daily shop each item carries its own currency type, which replaces the shop's,
			// so later switches on currencyType see the item's type.
			if (currencyType == ShopVO.CurrencyType.DailyShop) {
				currencyType = shopItem.daily_shop_item_currency_type;
			}
			currencies = shop.currencies;
			hasItems = shop.has_items;
			this.assets = assets;
			this.onClickCell = onClickCell;
			if (shopItem.rewardVO.icon_path != null) {
				icon = assets.Find<Sprite> (shopItem.rewardVO.icon_path);
			}
		}

		// かえるかどうか
		public bool IsEnough (int value)
		{
			// A positive limit_num caps purchases, and current_num is what remains of that cap.
			if (shopItem.limit_num > 0 && shopItem.current_num <= 0) {
                return false;
            }
            if (shopItem.gettable_num <= 0)
            {
                return false;
            }

			// Every currency is checked, and a currency the item does not charge (price 0) counts
			// as enough.
			var isEnough = true;
			switch (currencyType) {
			case ShopVO.CurrencyType.Currency:
				if (!IsEnoughBronze (value)) {
					isEnough = false;
				}
				if (!IsEnoughSilver (value)) {
					isEnough = false;
				}
				if (!IsEnoughGold (value)) {
					isEnough = false;
				}
				return isEnough;
			case ShopVO.CurrencyType.Item:
				for (var i = 0; i < 4; i++) {
					if (!IsEnoughItem (i, value)) {
						isEnough = false;
					}
				}
				return isEnough;
			case ShopVO.CurrencyType.ChargePoint:
				return IsEnoughChargePoint (value);
			default:
				return false;
			}
		}

		public bool IsEnoughBronze (int value)
		{
			if (shopItem.bronze == 0) {
				return true;
			}
			// The price is multiplied by the quantity: at 100 bronze each, a quantity of 3 needs
			// 300, so 250 in hand fails.
			return shopItem.bronze * value <= currencies.bronze;
		}

		public bool IsEnoughSilver (int value)
		{
			if (shopItem.silver == 0) {
				return true;
			}
			return shopItem.silver * value <= currencies.silver;
		}

		public bool IsEnoughGold (int value)
		{
			if (shopItem.gold == 0) {
				return true;
			}
			return shopItem.gold * value <= currencies.gold;
		}
			

		public bool IsEnoughItem (int index, int value)
		{
			// Slots past the end of the held-item list, and slots priced at 0, do not block the
			// purchase.
			if (index < hasItems.Count) {
				if (shopItem.item_nums[index] == 0) {
					return true;
				}
				return shopItem.item_nums [index] * value <= hasItems [index].num;
			}
			return true;
		}

		public bool IsEnoughChargePoint (int value)
		{
			// Uses the regular point price when one is set; otherwise it compares the paid-point
			// price against paid points only.
			if (shopItem.charge_point_num > 0) {
				return shopItem.charge_point_num * value <= App.core.player.charge_point.Point;
			}
			return shopItem.paid_charge_point_num * value <= App.core.player.charge_point.paid_point;
		}

		public bool IsEnoughPaidChargePoint (int value)
		{
			if (shopItem.paid_charge_point_num == 0) {
				return true;
			}
			return shopItem.paid_charge_point_num * value <= App.core.player.charge_point.paid_point;
		}

		public int MaxNumByBronze ()
		{
			// Returns 1, not 0, when the player cannot afford even one; otherwise uses integer
			// division, so 250 bronze at 100 each gives 2.
			if (currencies.bronze < shopItem.bronze) {
				return 1;
			}
			return currencies.bronze / shopItem.bronze;
		}

		public int MaxNumBySilver ()
		{
			if (currencies.silver < shopItem.silver) {
				return 1;
			}
			return currencies.silver / shopItem.silver;
		}

		public int MaxNumByGold ()
		{
			if (currencies.gold < shopItem.gold) {
				return 1;
			}
			return currencies.gold / shopItem.gold;
		}
			

		public int MaxNumByItem (int index)
		{
			if (index < hasItems.Count) {
				var needNum = shopItem.item_nums [index];
				if (needNum > 0 && hasItems [index].num > 0) {
					return hasItems [index].num / needNum;
				}
			}
			return 1;
		}

		// 数指定で使う場合
		public int MaxNum ()
		{
			var max = 0;
			var values = new List<int> ();
			switch (currencyType) {
			case ShopVO.CurrencyType.Currency:
				if (shopItem.bronze > 0) {
					values.Add (MaxNumByBronze());
				}
				if (shopItem.silver > 0) {
					values.Add (MaxNumBySilver());
				}
				if (shopItem.gold > 0) {
					values.Add (MaxNumByGold());
				}
				// The smallest count across the charged currencies wins: if bronze allows 5 and
				// gold allows 2, the result is 2.
				max = values.OrderBy (i => i).First ();
				break;
			case ShopVO.CurrencyType.Item:
				// Reads item_nums at indices 0 to 3 directly, so the array needs at least four
				// entries.
				for (var i = 0; i < 4; i++) {
					if (shopItem.item_nums [i] > 0) {
						values.Add (MaxNumByItem (i));
					}
				}
				max = values.OrderBy (i => i).First ();
				break;
			case ShopVO.CurrencyType.ChargePoint:
				if (shopItem.charge_point_num > 0) {
					max = App.core.player.charge_point.Point / shopItem.charge_point_num;
				} else {
					max = App.core.player.charge_point.paid_point / shopItem.paid_charge_point_num;
				}
				break;
			default:
				max = 1;
				break;
			}
            // The result is then capped by what remains of the purchase limit and by gettable_num;
            // with max 2 and current_num 1, the result is 1.
            if (shopItem.limit_num > 0 && shopItem.current_num < max)
            {
                max = shopItem.current_num;
            }
            if (shopItem.gettable_num < max) {
				max = shopItem.gettable_num;
			}
			return max;
		}
	}
}
