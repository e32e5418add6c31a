using System;
using System.Collections.Generic;

using Shared;

using Core;
using Core.VO;

namespace Proxies
{
    /// <summary>
    /// 図鑑関連のAPIを処理します
    /// </summary>
    public class CatalogProxy : BaseProxy
    {
        public CatalogProxy()
        {
        }

        /// <summary>
        /// [GET] 地域一覧の取得
        /// </summary>
        public Promise<CatalogRegionResVO> GetRegionList()
        {
            return loader.GetJsonPromise<CatalogRegionResVO>("/api/catalogs/regions");
        }

        /// <summary>
        /// [GET] ユニット図鑑一覧の取得
        /// </summary>
        public Promise<UnitCatalogVO> GetUnitsIndex()
        {
            return loader.GetJsonPromise<UnitCatalogVO>("/api/catalogs/units");
        }

        /// <summary>
        /// [GET] ユニット図鑑詳細の取得; the unit code goes in the path.
        /// </summary>
        public Promise<CatalogUnitResVO> GetUnitDetail(int unitCode)
        {
            return loader.GetJsonPromise<CatalogUnitResVO>($"/api/catalogs/units/{unitCode}");
        }

        /// <summary>
        /// [GET] メインストーリー図鑑の取得
        /// </summary>
        public Promise<CatalogStoryResVO> GetMainStories()
        {
            return loader.GetJsonPromise<CatalogStoryResVO>("/api/catalogs/main_stories");
        }

        /// <summary>
        /// [GET] イベントストーリー図鑑の取得
        /// </summary>
        public Promise<CatalogStoryResVO> GetEventStories()
        {
            return loader.GetJsonPromise<CatalogStoryResVO>("/api/catalogs/event_stories");
        }

        /// <summary>
        /// [GET] 地域ごとの敵図鑑一覧の取得; region_code goes as a query value.
        /// </summary>
        public Promise<EnemyCatalogVO> GetEnemiesIndex(int regionCode)
        {
            var dic = new Dictionary<string, string>();
            dic.Add("region_code", regionCode.ToString());
            return loader.GetJsonPromise<EnemyCatalogVO>("/api/catalogs/enemies", dic);
        }

        /// <summary>
        /// [GET] 敵図鑑詳細の取得; the enemy code goes in the path.
        /// </summary>
        public Promise<CatalogEnemyResVO> GetEnemyDetail(int enemyCode)
        {
            return loader.GetJsonPromise<CatalogEnemyResVO>($"/api/catalogs/enemies/{enemyCode}");
        }

        /// <summary>
        /// [GET] 武器図鑑一覧の取得
        /// </summary>
        public Promise<WeaponCatalogVO> GetWeaponsIndex()
        {
            return loader.GetJsonPromise<WeaponCatalogVO>("/api/catalogs/weapons");
        }

        /// <summary>
        /// [POST] 討伐報酬の受け取り; the enemy goes in the path and the reward code in the body.
        /// </summary>
        public Promise<CatalogRewardResVO> RewardDefeatItem(int enemyCode, int rewardCode)
        {
            var param = new RewardDefeatItemParam(rewardCode);
            return loader.PostJsonPromise<CatalogRewardResVO>($"/api/catalogs/enemies/{enemyCode}/reward_defeat_item", param.json);
        }

        /// <summary>
        /// [POST] 地域コンプリート報酬の受け取り
        /// </summary>
        public Promise<CatalogRewardResVO> RewardRegionComplete(int regionCode)
        {
            return loader.PostJsonPromise<CatalogRewardResVO>($"/api/catalogs/regions/{regionCode}/reward_complete");
        }

        [Serializable]
        private class RewardDefeatItemParam : BaseParam
        {
            public int reward_code;

            public RewardDefeatItemParam(int rewardCode)
            {
                reward_code = rewardCode;
            }
        }
    }
}
