/*
 * Response shapes for the weapon server calls: listing, combining, lock toggling, enhancing,
 * buying enhance guards and exchanging. Each class derives from BaseVO and is filled by
 * deserializing the JSON of the endpoint named above it. The enhance view and guard purchase
 * responses add read-only accessors that pick items out of their item list by item type.
 */
using System.Linq;
using System.Collections.Generic;

namespace Core.VO
{
	#region 武器一覧

	// /api/weapons.json
	public class WeaponsResVO : BaseVO
	{
		public List<WeaponVO> weapons;
		public List<WeaponExpMasterVO> exp_masters;
		public int max_weapon_num;
	}

	#endregion
	#region 武器合成

	// /api/weapons/:weapon_id/show_combine
	public class WeaponShowCombineResVO : BaseVO
	{
		public WeaponVO weapon;
		public List<WeaponVO> material_weapons;
		public List<WeaponExpMasterVO> exp_masters;
	}

	// /api/weapons/combine
	public class WeaponCombineResVO : BaseVO
	{
        public WeaponVO weapon;
		public int add_exp;
	}

	#endregion
	#region 武器ロック

	//api/weapons/:weapon_id/toggle_lock
	public class WeaponToggleLockResVO : BaseVO
	{
		public WeaponVO weapon;
	}

	#endregion
	#region 武器強化

	//api/weapons/:weapon_id/show_enhance.json
	public class WeaponShowEnhanceResVO : BaseVO
	{
		public WeaponVO weapon;
		public CurrencyVO currency;
		public WeaponEnhanceMasterVO enhance_master;
		public List<ItemVO> items;

		public List<ItemVO> enhance_items
		{
			get {
				// Builds a new filtered list on every read, so repeated reads repeat the scan; a
				// null items list makes Where throw.
				return items.Where(i => i.item_type == ItemType.WeaponEnhance).ToList();
			}
		}

		public ItemVO guard_item
		{
			get {
				// List.Find returns the first item whose type is WeaponEnhanceGuard, or null when
				// none matches.
				return items.Find(i => i.item_type == ItemType.WeaponEnhanceGuard);
			}
		}
	}
	//api/weapons/:weapon_id/enhance
	public class WeaponEnhanceResVO : BaseVO
	{
		public bool succeeded;
		public WeaponVO weapon;
	}

	#endregion
	#region 武器強化ガード購入

	//api/players/buy_enhance_guard
	//items チャージ以外の基礎系で返却されるのは強化ガードのみ
	public class BuyEnhanceGuardResVO : BaseVO
	{
		public ChargePointVO charge_point;
		public List<ItemVO> items;

		public ItemVO guard_item
		{
			get {
				// Same lookup as the enhance view: the first guard item, or null when the returned
				// list holds none.
				return items.Find(i => i.item_type == ItemType.WeaponEnhanceGuard);
			}
		}
	}

	#endregion
	#region 武器交換
	// /api/weapons/exchange
	public class WeaponExchangeResVO : BaseVO
	{
		public CurrencyVO before_currency; // 交換前の基礎系情報
		public CurrencyVO after_currency;  // 交換後の基礎系情報
		public int exchange_num;		   // 交換した武器数
		public List<WeaponVO> weapons;     // 総武器リスト、交換した武器以外を含む
		public int max_weapon_num;         // 所持可能数
	}
	#endregion
}
