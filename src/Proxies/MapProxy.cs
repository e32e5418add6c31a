/*
 * Fetches map regions and a region's dungeons, unwrapping each response wrapper so callers get the
 * list directly.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;


namespace Proxies 
{
    public class MapProxy : BaseProxy
	{
		public MapProxy()
		{
		}

        public Promise<List<RegionVO>> Regions()
        {
            var orgPromise =  App.loader.GetJsonPromise<RegionsVO>("/api/maps.json", null, true);
			// A second promise is created so the caller receives vo.regions instead of the
			// RegionsVO wrapper.
			var newPromise = new Promise<List<Core.VO.RegionVO>>();
            orgPromise.Done((RegionsVO vo) =>
            {
                newPromise.Resolve(vo.regions);

            });
			return newPromise;
        }

		public Promise<List<DungeonVO>> Dungeons(int region_code) {
			Dictionary<string, string> param = new Dictionary<string, string> ();
			// region_code is added as text, so region 5 is sent as the string "5" under
			// region_code.
			param.Add ("region_code", region_code.ToString ());
			var orgPromise = App.loader.GetJsonPromise<DungeonsVO> ("/api/maps/dungeons.json", param, true);
			var newPromise = new Promise<List<DungeonVO> >();
			orgPromise.Done((DungeonsVO vo)=>{
				newPromise.Resolve(vo.dungeons);
			});
			return newPromise;
		}
    }
}
