/*
 * A shop listing with its prices in several currencies, its purchase limits and the fields of the
 * item sold. rewardVO turns those item fields into a RewardVO once and caches it in _rewardVO, so
 * later changes to the listing's fields are not reflected. daily_shop_item_currency_type picks
 * which currency the price uses, and tabType sorts the item into a shop tab.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class ShopItemVO : BaseVO
	{
		public enum LimitType
		{
			None = 0,
			Dayly = 1,
			Weekly = 2,
			Monthly = 3,
		}

		public enum TabType
		{
			Pack = 0,
			Unit = 1,
			Avatar = 2,
			Weapon = 3,
			Item = 4,
			Garden = 5,
			None = 99,
		}

		public int shop_item_code;
		public int shop_code;
		public string description;
		public LimitType limit_type;
		public int limit_num;
		public int current_num;
		public int require_rank;
		public bool dungeon_condition_flg;
		public string dungeon_requirement;
		public int gold;
		public int silver;
		public int bronze;
		public List<int> item_nums;
		public int charge_point_num;
		public int paid_charge_point_num;
		public bool display;
		public string char_name;
		public ItemType item_type;
		public RewardType content_type;
		public string name;
		public int rarity_type;
		public AttrType attribute_type;
		public IconType icon_type;
		public WeaponType weapon_type;
		public string graphic_code;
		public int code;
		public int avatar_code;  // avatar判定用。unit以外のコードはユニークでないため
		public int gettable_num;
		public bool is_possession_limit;
		public string period;
		public string type_label;
		public bool special_flg;
		public bool requestedPurchasable; // 課金情報取得済み
		public string additional_description;
		public string warning_text;

		public RewardVO rewardVO { get {
			// Built on the first read only; the same instance is returned afterwards, so callers
			// share it and can change it. num, get_flg and description keep their defaults.
			if (this._rewardVO != null) { return this._rewardVO; }
			this._rewardVO = new RewardVO();
			this._rewardVO.content_type = this.content_type;
			this._rewardVO.name = this.name;
			this._rewardVO.rarity_type = (RarityType)this.rarity_type;
			this._rewardVO.attribute_type = this.attribute_type;
			this._rewardVO.icon_type = this.icon_type;
			this._rewardVO.weapon_type = this.weapon_type;
			this._rewardVO.graphic_code = this.graphic_code;
			this._rewardVO.code = this.code;
			this._rewardVO.item_type = this.item_type;
			this._rewardVO.avatar_code = this.avatar_code;
			return this._rewardVO;
		} }

		public ShopVO.CurrencyType daily_shop_item_currency_type
		{
			get
			{
				// Checks in priority order: any charge-point price wins, then any item cost, then
				// any coin amount; for example, gold 100 with charge_point_num 5 reports
				// ChargePoint. item_nums must be non-null whenever no charge-point price is set.
				if (this.paid_charge_point_num > 0 || this.charge_point_num > 0)
				{
					return ShopVO.CurrencyType.ChargePoint;
				}
				else if (this.item_nums.Count > 0)
				{
					return ShopVO.CurrencyType.Item;
				}
				else if (this.bronze > 0 || this.silver > 0 || this.gold > 0)
				{
					return ShopVO.CurrencyType.Currency;
				}
				else
				{
					return ShopVO.CurrencyType.None;
				}
			}
		}

		/// <summary>
		/// Garden avatars count as units here and in tabType.
		/// </summary>
		public bool IsUnit { get { return this.content_type == RewardType.Unit || this.content_type == RewardType.GardenAvatar; } }
		public bool IsWeapon { get { return this.content_type == RewardType.Weapon; } }
		public bool IsItem { get { return this.content_type == RewardType.Item || this.content_type == RewardType.PackItem; } }
		public bool IsMisc { get { return this.content_type == RewardType.Stamp; } }
		public bool IsGardenShopItem { get { return content_type == RewardType.GardenObject || content_type == RewardType.GardenBackground || content_type == RewardType.GardenWall || content_type == RewardType.GardenFloor; } }

		/// <summary>
		/// Splits on every comma with no trimming, so "a, b" gives "a" and " b"; a null description
		/// throws.
		/// </summary>
		public List<string> Descriptions { get { return this.description.Split(',').ToList(); } }
		public TabType tabType { get {
			switch (this.content_type)
			{
				case RewardType.PackItem      : return TabType.Pack;
				case RewardType.GardenAvatar  : return TabType.Unit;
				case RewardType.Unit          : return TabType.Unit;
				case RewardType.Avatar        : return TabType.Avatar;
				case RewardType.Item          : return TabType.Item;
				case RewardType.Weapon        : return TabType.Weapon;
				case RewardType.GardenBackground: return TabType.Garden;
				case RewardType.GardenFloor   : return TabType.Garden;
				case RewardType.GardenWall    : return TabType.Garden;
				case RewardType.GardenObject  : return TabType.Garden;
				// Stamps and currencies have no tab and fall through to None.
				default                       : return TabType.None;
			}
		} }

		private RewardVO _rewardVO;

		public string limitNumString { get
			{
				switch (this.limit_type)
				{
					// current_num is shown as the remaining count; limit_num is not used in this
					// label.
					case LimitType.Dayly: return string.Format("本日残り{0}個", this.current_num);
					case LimitType.Weekly: return string.Format("今週残り{0}個", this.current_num);
					case LimitType.Monthly: return string.Format("今月残り{0}個", this.current_num);
					default: return string.Format("残り{0}個", this.current_num);
				}
			}
		}
	}
}
