/*
 * A shop with its items, the player's balances and owned items, and the paths for its banner
 * images.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AssetBundles;

namespace Core.VO
{
	[Serializable]
	public class ShopVO : BaseVO
	{

		public enum CurrencyType
		{
			None = 0,
			Currency = 1,
			Item = 2,
			ChargePoint = 3,
			DailyShop = 4,
		}

		public int code;
		public string name;
		public string description;
		public string banner_file_name;
		public CurrencyType currency_type;
		public CurrencyVO currencies;
		public ChargePointVO charge_point;
		public List<ItemVO> has_items;
		public List<ShopItemVO> shop_items;

		public static string advertisingImagePath { get { return "/game_images/shop_top.png"; } }
		public string banner_path { get { return "/game_images/shops/" + this.banner_file_name + ".png"; } }

		/// <summary>
		/// AvailableItems keeps only items whose display flag is set, and TypeItems filters those
		/// further by content_type; both build new lists on every call.
		/// </summary>
		public List<ShopItemVO> AvailableItems { get { return this.shop_items.Where(i => i.display).ToList(); } }
		public List<ShopItemVO> TypeItems(RewardType type) { return this.AvailableItems.Where(i => i.content_type == type).ToList(); }
	}
}
