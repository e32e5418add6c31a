/*
 * Wraps the garden endpoints. Each method builds a small serializable parameter object, posts its
 * json form or issues a GET, and returns the loader's promise typed to the expected response.
 * Nothing is cached or written to shared state here, so callers apply results themselves. The
 * private classes derive from BaseParam and supply the request body, while UnitParam and
 * ObjectParam are public element types that callers fill to batch placements through PutObjects.
 */
using Core;
using Core.VO;
using Shared;

namespace Proxies 
{
	public class GardenProxy : BaseProxy
	{
        /// <summary>
        /// Body for placing one object: its position, a flip flag and which garden object to place.
        /// </summary>
        [System.Serializable]
        private class PutObjectParam : BaseParam {
            public float x;
            public float y;
            public bool flip;
            public int garden_object_id;
            public PutObjectParam(float x,float y,bool flip,int garden_object_id) {
                this.x = x;
                this.y = y;
                this.flip = flip;
                this.garden_object_id = garden_object_id;
            }
        }
        /// <summary>
        /// Body for removing one placed object, identified only by garden_object_id.
        /// </summary>
        [System.Serializable]
        private class RemoveObjectParam : BaseParam {
            public int garden_object_id;
            public RemoveObjectParam(int garden_object_id) {
                this.garden_object_id = garden_object_id;
            }
        }
        /// <summary>
        /// x and y default to 0, so a unit can be placed without a position by passing only
        /// unit_id.
        /// </summary>
        [System.Serializable]
        private class PutUnitParam : BaseParam {
            public int unit_id;
            public float x;
            public float y;
            public PutUnitParam(int unit_id, float x = 0, float y = 0) {
                this.unit_id = unit_id;
                this.x = x;
                this.y = y;
            }
        }
        /// <summary>
        /// Body for removing one unit, identified only by unit_id.
        /// </summary>
        [System.Serializable]
        private class RemoveUnitParam : BaseParam {
            public int unit_id;
            public RemoveUnitParam(int unit_id) {
                this.unit_id = unit_id;
            }
        }
        /// <summary>
        /// This and the next three params each carry exactly one id, used by the matching Change
        /// method below.
        /// </summary>
        [System.Serializable]
        private class GardenParam : BaseParam {
            public int garden_id;
            public GardenParam(int garden_id) {
                this.garden_id = garden_id;
            }
        }
        [System.Serializable]
        private class GardenBackgroundParam : BaseParam {
            public int garden_background_id;
            public GardenBackgroundParam(int garden_background_id) {
                this.garden_background_id = garden_background_id;
            }
        }
        [System.Serializable]
        private class GardenWallParam : BaseParam {
            public int garden_wall_id;
            public GardenWallParam(int garden_wall_id) {
                this.garden_wall_id = garden_wall_id;
            }
        }
        [System.Serializable]
        private class GardenFloorParam : BaseParam {
            public int garden_floor_id;
            public GardenFloorParam(int garden_floor_id) {
                this.garden_floor_id = garden_floor_id;
            }
        }
        [System.Serializable]
        private class ChangeNameParam : BaseParam {
            public string new_name;
            public ChangeNameParam(string new_name)
            {
                this.new_name = new_name;
            }
        }
        /// <summary>
        /// Stores the caller's lists as given; PutObjects reads .json right after construction, so
        /// the body reflects the lists at call time.
        /// </summary>
        [System.Serializable]
        private class PutObjectsParam : BaseParam
        {
            public System.Collections.Generic.List<UnitParam> units;
            public System.Collections.Generic.List<ObjectParam> garden_objects;
            public PutObjectsParam(System.Collections.Generic.List<UnitParam> units, System.Collections.Generic.List<ObjectParam> garden_objects)
            {
                this.units = units;
                this.garden_objects = garden_objects;
            }
        }
        /// <summary>
        /// Not a BaseParam: it serves only as an element of PutObjectsParam.units and has the same
        /// fields and defaults as PutUnitParam.
        /// </summary>
        [System.Serializable]
        public class UnitParam
        {
            public int unit_id;
            public float x;
            public float y;
            public UnitParam(int unit_id, float x = 0, float y = 0)
            {
                this.unit_id = unit_id;
                this.x = x;
                this.y = y;
            }
        }
        /// <summary>
        /// Element of PutObjectsParam.garden_objects, mirroring PutObjectParam's fields without
        /// deriving from BaseParam.
        /// </summary>
        [System.Serializable]
        public class ObjectParam
        {
            public float x;
            public float y;
            public bool flip;
            public int garden_object_id;
            public ObjectParam(float x, float y, bool flip, int garden_object_id) {
                this.x = x;
                this.y = y;
                this.flip = flip;
                this.garden_object_id = garden_object_id;
            }
        }
        /// <summary>
        /// Used by LevelUpObject; ProductObjectParam below has the same shape but goes to a
        /// different endpoint.
        /// </summary>
        [System.Serializable]
        private class LevelUpObjectParam : BaseParam {
            public int garden_object_id;
            public LevelUpObjectParam(int garden_object_id) {
                this.garden_object_id = garden_object_id;
            }
        }
        [System.Serializable]
        private class ProductObjectParam : BaseParam {
            public int garden_object_id;
            public ProductObjectParam(int garden_object_id) {
                this.garden_object_id = garden_object_id;
            }
        }


        /// <summary>
        /// Response of GetProductsFromObject: the product name and count, plus the garden object
        /// and currency records returned with them.
        /// </summary>
        [System.Serializable]
        public class GardenProductVO : BaseVO
        {
            public string product_name;
            public int num;
            public GardenObjectVO garden_object;
            public CurrencyVO currency;
        }

		public GardenProxy ()
		{
		}


		/// <summary>
		/// Without an id the request goes to the collection path; the overload below adds the id as
		/// a path segment.
		/// </summary>
		public Promise<GardenVO> Get() {
			return App.loader.GetJsonPromise<GardenVO>("/api/gardens", null, true);
		}

		/// <summary>
		/// The id is formatted into the path, so id 12 requests /api/gardens/12; no query
		/// parameters are sent.
		/// </summary>
		public Promise<GardenVO> Get(int id) {
            return App.loader.GetJsonPromise<GardenVO>(
                string.Format( "/api/gardens/{0}" , id) , null, true);
        }

		/// <summary>
		/// Posts a single placement; the response is the resulting GardenObjectVO.
		/// </summary>
		public Promise<GardenObjectVO> PutObject(float x, float y, bool flip, int garden_object_id)
		{
			return App.loader.PostJsonPromise<GardenObjectVO>("/api/gardens/put_object", (new PutObjectParam(x, y, flip, garden_object_id)).json, true);
        }

        public Promise<RemovedGardenObjectVO> RemoveObject(int garden_object_id)
        {
            return App.loader.PostJsonPromise<RemovedGardenObjectVO>(
                "/api/gardens/remove_object" ,
                (new RemoveObjectParam(garden_object_id)).json, true
            );
        }

		/// <summary>
		/// Unlike PutUnitParam, which defaults them, this method requires x and y explicitly.
		/// </summary>
		public Promise<GardenUnitVO> PutUnit(int unit_id, float x, float y)
		{
			return App.loader.PostJsonPromise<GardenUnitVO>("/api/gardens/put_unit", (new PutUnitParam(unit_id, x, y)).json, true);
        }

        public Promise<RemovedGardenUnitVO> RemoveUnit(int unit_id)
		{
			return App.loader.PostJsonPromise<RemovedGardenUnitVO>("/api/gardens/remove_unit", (new RemoveUnitParam(unit_id)).json, true);
        }

        // M-500 ガーデン変更
        public Promise<GardenVO> ChangeGarden(int garden_id)
        {
            // Each change endpoint here and below sends one id field named after its target and
            // returns the matching VO.
            return App.loader.PostJsonPromise<GardenVO>("/api/gardens/change_garden", (new GardenParam(garden_id)).json, true);
        }
        // M-500 ガーデン背景変更
        public Promise<GardenBackgroundVO> ChangeBackground(int garden_background_id)
        {
            return App.loader.PostJsonPromise<GardenBackgroundVO>("/api/gardens/change_background", (new GardenBackgroundParam(garden_background_id)).json, true);
        }
        // M-500 ガーデン壁紙変更
        public Promise<GardenWallVO> ChangeWall(int garden_wall_id)
        {
            return App.loader.PostJsonPromise<GardenWallVO>("/api/gardens/change_wall", (new GardenWallParam(garden_wall_id)).json, true);
        }
        // M-500 ガーデン床変更
        public Promise<GardenFloorVO> ChangeFloor(int garden_floor_id)
        {
            return App.loader.PostJsonPromise<GardenFloorVO>("/api/gardens/change_floor", (new GardenFloorParam(garden_floor_id)).json, true);
        }
        // M-500 ガーデン名変更
        public Promise<ChangedGardenNameVO> ChangeName(string name)
        {
            // The name is sent in the new_name field.
            return App.loader.PostJsonPromise<ChangedGardenNameVO>("/api/gardens/change_name", (new ChangeNameParam(name)).json, true);
        }

        // ガーデンリセット
        public Promise<CurrentGardenVO> Reset()
        {
            // Sends a null body, since resetting takes no parameters.
            return App.loader.PostJsonPromise<CurrentGardenVO>("/api/gardens/reset_garden", null, true);
        }

        // ガーデンに複数キャラクターオブジェクト設置
        public Promise<CurrentGardenVO> PutObjects(System.Collections.Generic.List<UnitParam> units, System.Collections.Generic.List<ObjectParam> objs)
        {
            // One request places all the given units and objects together and returns the whole
            // CurrentGardenVO rather than a result for each item.
            return App.loader.PostJsonPromise<CurrentGardenVO>("/api/gardens/put_objects", (new PutObjectsParam(units, objs)).json, true);
        }

		// ガーデンオブジェクト強化
        public Promise<GardenObjectLevelUpVO> LevelUpObject(int garden_object_id)
        {
            // Only the object's id is sent; the response describes the level-up result.
            return App.loader.PostJsonPromise<GardenObjectLevelUpVO>(
                "/api/gardens/level_up_object", (new LevelUpObjectParam(garden_object_id)).json, true
            );
        }

        // ガーデンから素材をGET
        public Promise<GardenProductVO> GetProductsFromObject(int garden_object_id)
        {
            // Sent as a POST rather than a GET; the server's answer is read into the
            // GardenProductVO defined above.
            return App.loader.PostJsonPromise<GardenProductVO>("/api/gardens/get_products_from_object",
                ( new ProductObjectParam(garden_object_id) ).json, true
            );
        }
    }
}
