/*
 * Wraps the weapon endpoints as promise-returning calls on App.loader. Reads go through
 * GetJsonPromise and state changes go through PostJsonPromise. Per-weapon routes format the weapon
 * id into the path. Post bodies come from private serializable parameter objects, whose json
 * property is sent as the request text.
 */
using System;
using System.Collections.Generic;
using Shared;
using Core;
using Core.VO;
using Core.Battle.Message;

namespace Proxies
{
	public class WeaponProxy : BaseProxy
	{
		//強化武器リスト
		public Promise<WeaponsResVO> Weapons() {
			return App.loader.GetJsonPromise<WeaponsResVO>("/api/weapons.json");
		}

		//強化合成
		public Promise<WeaponShowCombineResVO> ShowCombine(int weaponId)
		{
			string path = string.Format("/api/weapons/{0}/show_combine", weaponId);
			return App.loader.GetJsonPromise<WeaponShowCombineResVO>(path);
		}

		/// <summary>
		/// The public snake_case fields carry the values that reach the post body through json, so
		/// renaming them changes the request.
		/// </summary>
		[Serializable]
		private class CombineParam : BaseParam
		{
			public int base_weapon_id;
			public List<int> material_weapon_ids;

			public CombineParam(int baseWeaponId, List<int> materialWeaponIds)
			{
				this.base_weapon_id = baseWeaponId;
				// Stores the caller's list reference as is; later changes to that list before json
				// is read would show in the body.
				this.material_weapon_ids = materialWeaponIds;
			}
		}

		public Promise<WeaponCombineResVO> Combine(int baseWeaponId, List<int> materialWeaponIds)
		{
			string path = "/api/weapons/combine";
			string param = new CombineParam(baseWeaponId, materialWeaponIds).json;
			// Base and material ids travel together in one post, for example base 10 with
			// materials [3, 7].
			return App.loader.PostJsonPromise<WeaponCombineResVO>(path, param);
		}

		//武器のロック、ロック解除
		public Promise<WeaponToggleLockResVO> ToggleLock(int weaponId)
		{
			string path = string.Format("/api/weapons/{0}/toggle_lock", weaponId);
			// Posts with no body; the weapon id in the path is the only input.
			return App.loader.PostJsonPromise<WeaponToggleLockResVO>(path);
		}

		//武器強化表示
		public Promise<WeaponShowEnhanceResVO> ShowEnhance(int weaponId)
		{
			string path = string.Format("/api/weapons/{0}/show_enhance.json", weaponId);
			return App.loader.GetJsonPromise<WeaponShowEnhanceResVO>(path);
		}

		//武器強化
		[Serializable]
		private class EnhanceParam : BaseParam
		{
			/// <summary>
			/// Holds Enhance's guard argument unchanged.
			/// </summary>
			public bool guard_flg;

			public EnhanceParam(bool guard)
			{
				this.guard_flg = guard;
			}
		}

		public Promise<WeaponEnhanceResVO> Enhance(int weaponId, bool guard)
		{
			string path = string.Format("/api/weapons/{0}/enhance", weaponId);
			string param = new EnhanceParam(guard).json;
			// The weapon id goes in the path and only the guard flag goes in the body.
			return App.loader.PostJsonPromise<WeaponEnhanceResVO>(path, param);
		}

		//武器強化ガード購入
		[Serializable]
		private class BuyEnhanceGuardParam : BaseParam
		{
			public int item_code;

			public BuyEnhanceGuardParam(int itemCode)
			{
				// The item code is the only value sent.
				this.item_code = itemCode;
			}
		}

		public Promise<BuyEnhanceGuardResVO> BuyEnhanceGuard(int itemCode)
		{
			string path = "/api/players/buy_enhance_guard";
			string param = new BuyEnhanceGuardParam(itemCode).json;
			return App.loader.PostJsonPromise<BuyEnhanceGuardResVO>(path, param);
		}

		//武器交換
		public Promise<CurrencyVO> WeaponExchangeList()
		{
			string path = "/api/weapons/exchange_list.json";
			// The exchange list response is read as a CurrencyVO.
			return App.loader.GetJsonPromise<CurrencyVO>(path);
		}

		[Serializable]
		private class ExchangeParam : BaseParam
		{
			public List<int> weapon_ids;

			public ExchangeParam(List<int> weaponIds)
			{
				this.weapon_ids = weaponIds;
			}
		}

		public Promise<WeaponExchangeResVO> WeaponExchange(List<int> weaponIds)
		{
			string path = "/api/weapons/exchange";
			string param = new ExchangeParam(weaponIds).json;
			// The reply's weapons field holds the full weapon list, not only the exchanged
			// weapons.
			return App.loader.PostJsonPromise<WeaponExchangeResVO>(path, param);
		}
	}
}
