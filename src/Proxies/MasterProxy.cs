/*
 * Looks up master data for a unit or weapon by code and level, passing every argument as a query
 * parameter.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.VO;
using Shared;
using Core;

namespace Proxies {
    public class MasterProxy : BaseProxy {
        public MasterProxy() {
        }

		public Promise<UnitVO> UnitDetail(int code, RarityType rarityType, int level = 0) {
			Dictionary<string, string> param = new Dictionary<string, string> ();
			param.Add ("code", code.ToString ());
			// The rarity enum is sent as its numeric value, not its name.
			param.Add ("rarity_type", ((int)rarityType).ToString ());
			// level defaults to 0 and is always sent, even when the caller omits it.
			param.Add ("level", level.ToString ());
			return loader.GetJsonPromise<UnitVO> ("/api/master/unit.json", param, true);
		}

		public Promise<WeaponVO> WeaponDetail(int code, int level = 0) {
			Dictionary<string, string> param = new Dictionary<string, string> ();
			param.Add ("code", code.ToString ());
			param.Add ("level", level.ToString ());
			return loader.GetJsonPromise<WeaponVO> ("/api/master/weapon.json", param, true);
		}



    }
}
