/*
 * Client calls for the dungeon screens and for restoring stamina and raid points. Each method
 * issues one GET or POST through App.loader and returns the typed promise, keeping no state
 * between calls. Dungeon codes go either into the path, as in /api/dungeons/7/detail, or into a
 * query dictionary. POST bodies are nested BaseParam subclasses serialized through json. Stamina
 * and raid point calls reach the items and players endpoints, but all four return ApRpResVO.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;

namespace Proxies
{
    public class DungeonProxy : BaseProxy
    {
        public DungeonProxy()
        {
        }

        /// <summary>
        /// Solo and multi index share /api/dungeons; only the multi query value tells them apart.
        /// </summary>
        public Promise<DungeonTabListVO> SoloDungeonIndex()
        {
            string url = "/api/dungeons";
            return App.loader.GetJsonPromise<DungeonTabListVO>(url, null);
        }

        public Promise<DungeonVO> Show(int dungoen_code)
        {
            string url = "/api/dungeons/" + dungoen_code;
            return App.loader.GetJsonPromise<DungeonVO>(url, null);
        }

        public Promise<DungeonTabListVO> MultiDungeonIndex()
        {
            string url = "/api/dungeons";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // bool.ToString() yields "True", so the query value sent is that capitalized text.
            dic.Add("multi", true.ToString());
            return App.loader.GetJsonPromise<DungeonTabListVO>(url, dic);
        }

        public Promise<RegionListVO> RegionList(int dungeon_tab_code)
        {
            string url = "/api/dungeons/region_list";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("dungeon_tab_code", dungeon_tab_code.ToString());
            return App.loader.GetJsonPromise<RegionListVO>(url, dic);
        }

        /// <summary>
        /// With region_code, the list is narrowed to one region of the tab; the overload below
        /// sends only the tab code.
        /// </summary>
        public Promise<DungeonListVO> DungeonList(int dungeon_tab_code, int region_code)
        {
            string url = "/api/dungeons/dungeon_list";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("dungeon_tab_code", dungeon_tab_code.ToString());
            dic.Add("region_code", region_code.ToString());
            return App.loader.GetJsonPromise<DungeonListVO>(url, dic);
        }

        public Promise<DungeonListVO> DungeonList(int dungeon_tab_code)
        {
            string url = "/api/dungeons/dungeon_list";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("dungeon_tab_code", dungeon_tab_code.ToString());
            return App.loader.GetJsonPromise<DungeonListVO>(url, dic);
        }

        /// <summary>
        /// Detail for one dungeon, with the code in the path and no query values.
        /// </summary>
        public Promise<DungeonDetailVO> DungeonDetail(int dungeon_code)
        {
            string url = "/api/dungeons/" + dungeon_code + "/detail";

            return App.loader.GetJsonPromise<DungeonDetailVO>(url, null);
        }

        /// <summary>
        /// ShowDungeons and ShowRegions both take a dungeon code and return ShowDungeonsVO; they
        /// differ only in endpoint.
        /// </summary>
        public Promise<ShowDungeonsVO> ShowDungeons(int dungeon_code)
        {
            string url = "/api/dungeons/show_dungeons";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("dungeon_code", dungeon_code.ToString());
            return App.loader.GetJsonPromise<ShowDungeonsVO>(url, dic);
        }

        public Promise<ShowDungeonsVO> ShowRegions(int dungeon_code)
        {
            string url = "/api/dungeons/show_regions";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("dungeon_code", dungeon_code.ToString());
            return App.loader.GetJsonPromise<ShowDungeonsVO>(url, dic);
        }

        /// <summary>
        /// Support candidates for one dungeon, with the code in the path.
        /// </summary>
        public Promise<DungeonSupportsVO> Supports(int dungeon_code)
        {
            string url = "/api/dungeons/" + dungeon_code + "/supports";

            return App.loader.GetJsonPromise<DungeonSupportsVO>(url, null);
        }

        [Serializable]
        class DelegateClearParam : BaseParam
        {
            public int deck_id;
            public int clear_num;

            public DelegateClearParam(int deck_id, int clear_num)
            {
                this.deck_id = deck_id;
                this.clear_num = clear_num;
            }
        }

        /// <summary>
        /// The dungeon code travels in the path, while deck_id and clear_num go in the body. For
        /// example, code 7, deck 2 and count 3 post deck_id 2 and clear_num 3 to
        /// /api/dungeons/7/delegate_clear.
        /// </summary>
        public Promise<BattleResultVO> DelegateClear(int dungeon_code, int deck_id, int clear_num)
        {
            string url = "/api/dungeons/" + dungeon_code + "/delegate_clear";

            return App.loader.PostJsonPromise<BattleResultVO>(url, new DelegateClearParam(deck_id, clear_num).json);
        }

        [Serializable]
        private class StartStoryParam : BaseParam
        {
            public int dungeon_code;

            public StartStoryParam(int dungeon_code)
            {
                this.dungeon_code = dungeon_code;
            }
        }

        /// <summary>
        /// Unlike DelegateClear, the dungeon code goes in the body and the path is fixed.
        /// </summary>
        public Promise<BattleResultVO> StartStoryDungeon(int dungeon_code)
        {
            string url = "/api/dungeons/start_story";

            return App.loader.PostJsonPromise<BattleResultVO>(url, new StartStoryParam(dungeon_code).json);
        }

        [Serializable]
        class UseStaminaItemParam : BaseParam
        {
            public int item_code;
            public int num;

            public UseStaminaItemParam(int item_code, int num)
            {
                this.item_code = item_code;
                this.num = num;
            }
        }

        /// <summary>
        /// Sends item_code and num to the stamina item endpoint; the ApRpResVO reply carries items,
        /// charge point, stamina and raid point together.
        /// </summary>
        public Promise<ApRpResVO> UseStaminaItem(int item_code, int num)
        {
            string url = "/api/items/use_stamina_item";

            return App.loader.PostJsonPromise<ApRpResVO>(url, new UseStaminaItemParam(item_code, num).json);
        }

        [Serializable]
        class BuyStaminaParam : BaseParam
        {
            public int num;

            public BuyStaminaParam(int num)
            {
                this.num = num;
            }
        }

        /// <summary>
        /// Buying goes to a players endpoint rather than an items one, with only num in the body.
        /// </summary>
        public Promise<ApRpResVO> BuyStamina(int num)
        {
            string url = "/api/players/buy_stamina";

            return App.loader.PostJsonPromise<ApRpResVO>(url, new BuyStaminaParam(num).json);
        }

        [Serializable]
        class UseRPItemParam : BaseParam
        {
            public int item_code;
            public int num;

            public UseRPItemParam(int item_code, int num)
            {
                this.item_code = item_code;
                this.num = num;
            }
        }

        /// <summary>
        /// Mirror of UseStaminaItem for raid points, with the same body fields and response type.
        /// </summary>
        public Promise<ApRpResVO> UseRPItem(int item_code, int num)
        {
            string url = "/api/items/use_raid_point_item";

            return App.loader.PostJsonPromise<ApRpResVO>(url, new UseRPItemParam(item_code, num).json);
        }

        [Serializable]
        class BuyRPParam : BaseParam
        {
            public int num;

            public BuyRPParam(int num)
            {
                this.num = num;
            }
        }

        /// <summary>
        /// Mirror of BuyStamina for raid points.
        /// </summary>
        public Promise<ApRpResVO> BuyRP(int num)
        {
            string url = "/api/players/buy_raid_point";

            return App.loader.PostJsonPromise<ApRpResVO>(url, new BuyRPParam(num).json);
        }

        [Serializable]
        class TipsParam : BaseParam
        {
            public int dungeon_code;

            public TipsParam(int dungeon_code)
            {
                this.dungeon_code = dungeon_code;
            }
        }

        /// <summary>
        /// A dungeon_code of 0, the default, is left out. So Tips() sends an empty query
        /// dictionary, while Tips(5) sends dungeon_code "5".
        /// </summary>
        public Promise<TipsResVO> Tips(int dungeon_code = 0)
        {
            string url = "/api/dungeons/tips";
            var dic = new Dictionary<string, string>();
            if (dungeon_code != 0)
            {
                dic.Add("dungeon_code", dungeon_code.ToString());
            }

            return App.loader.GetJsonPromise<TipsResVO>(url, dic);
        }
    }
}
