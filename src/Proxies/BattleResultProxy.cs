using Shared;

using Core;
using Core.VO;

namespace Proxies
{
    /// <summary>
    /// バトル結果関連のAPIを処理します. Both calls act on the player's latest battle.
    /// </summary>
    public class BattleResultProxy : BaseProxy
    {
        public BattleResultProxy()
        {
        }

        /// <summary>
        /// [GET] バトル結果の取得
        /// </summary>
        public Promise<BattleResultVO> Get()
        {
            return loader.GetJsonPromise<BattleResultVO>("/api/battle_results");
        }

        /// <summary>
        /// [GET] バトル結果の有無
        /// </summary>
        public Promise<ExistBattleResultResVO> Exists()
        {
            return loader.GetJsonPromise<ExistBattleResultResVO>("/api/battle_results/exists");
        }
    }
}
