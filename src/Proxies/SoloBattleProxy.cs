/*
 * Starts battles through two POST endpoints: a solo battle start, and a dungeon battle start that
 * takes support decks and NPCs. Both resolve to `BattleStartVO`. Each call builds a private param
 * object and sends its JSON through the shared loader.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Shared;

using Core;
using Core.VO;


namespace Proxies
{
    public class SoloBattleProxy : BaseProxy
    {
        public SoloBattleProxy() {}

        [Serializable]
        private class StartParam : BaseParam {
            public int dungeon_code;
            public List<int> heroine_ids;
        }

        /// <summary>
        /// `heroine_ids` defaults to null and is assigned as given. `StartParam` is filled by
        /// setting its fields directly, since it has no constructor.
        /// </summary>
        public Promise<BattleStartVO> Start(int dungeon_code, List<int> heroine_ids = null) {

            // start.StartParam
            var p = new StartParam();
            p.dungeon_code = dungeon_code;
            p.heroine_ids = heroine_ids;
            // Logs the request body to the Unity console before the request is sent.
            Debug.Log( "SoloBattle.Start:" + p.json );

            // start
            var promise = App.loader.PostJsonPromise<BattleStartVO>( "/api/solo_battles/start.json", p.json );

            return promise;
        }

        [Serializable]
        private class StartBattleParam : BaseParam {
            public int dungeon_code;
            public List<int> npc_deck_ids;
            public List<int> npc_codes;

            public StartBattleParam( int dungeon_code, List<int> npc_deck_ids, List<int> npc_codes ) {
                this.dungeon_code = dungeon_code;
                this.npc_deck_ids = npc_deck_ids;
                this.npc_codes = npc_codes;
            }
        }
        /// <summary>
        /// The `support_deck_ids` and `support_npc_codes` arguments are stored in the
        /// `npc_deck_ids` and `npc_codes` fields. This call goes to /api/dungeons, not
        /// /api/solo_battles.
        /// </summary>
        public Promise<BattleStartVO> StartBattle( int dungeon_code, List<int> support_deck_ids, List<int> support_npc_codes  ) {

            // start_battle
            var url = "/api/dungeons/start_battle";

            // start_battle:StartBattleParam
            var param = new StartBattleParam( dungeon_code, support_deck_ids, support_npc_codes ).json;

            // start_battle
            var promise = App.loader.PostJsonPromise<BattleStartVO>( url, param );

            return promise;
        }

    }
}
