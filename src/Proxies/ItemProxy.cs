using UnityEngine;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;

namespace Proxies
{
    public class ItemProxy : BaseProxy
    {
        public ItemProxy()
        {
        }

        // M-400 プレゼントボックス
        public Promise<ItemResVO> GetItems()
        {
            return loader.GetJsonPromise<ItemResVO>("/api/items", null, true);
        }

        public Promise<ItemResVO> GetStaminaItems()
        {
            return loader.GetJsonPromise<ItemResVO>("/api/items/stamina_items", null, true);
        }

        /// <summary>
        /// Unwraps the items list; a failed request rejects the returned promise.
        /// </summary>
        public Promise<List<ItemMasterVO>> Masters()
        {
            var promise = new Promise<List<Core.VO.ItemMasterVO>>();
			App.loader.GetJsonPromise<Core.VO.ItemMastersVO>(
                "/api/items/masters", null, true
            ).Done((vo) => {
                promise.Resolve(vo.items);
            }).Catch(promise.Reject);
			return promise;
		}

		/// <summary>
		/// itemCode goes in the query as item_code. A failed request rejects the new promise.
		/// </summary>
		public Promise<List<Core.VO.DungeonVO>> DungeonList(int itemCode) {
			Dictionary<string, string> param = new Dictionary<string, string> ();
			param.Add ("item_code", itemCode.ToString ());
			var orgPromise = App.loader.GetJsonPromise<Core.VO.DungeonsVO> ("/api/items/dungeon_list.json", param, true);
			var newPromise = new Promise<List<Core.VO.DungeonVO>>();
			orgPromise.Done((Core.VO.DungeonsVO vo)=>{
				newPromise.Resolve(vo.dungeons);

			}).Catch(newPromise.Reject);
			return newPromise;
		}

	}
}
