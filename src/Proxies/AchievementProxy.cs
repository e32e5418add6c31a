using System;

using Shared;

using Core;
using Core.VO;

namespace Proxies
{
    /// <summary>
    /// 実績関連のAPIを処理します. Every call answers with the player's full achievement lists.
    /// </summary>
    public class AchievementProxy : BaseProxy
    {
        public AchievementProxy()
        {
        }

        /// <summary>
        /// [GET] 実績一覧の取得
        /// </summary>
        public Promise<AchievementResVO> Get()
        {
            return loader.GetJsonPromise<AchievementResVO>("/api/achievements");
        }

        /// <summary>
        /// [POST] 実績報酬の受け取り
        /// </summary>
        public Promise<AchievementResVO> Receive(int id)
        {
            return loader.PostJsonPromise<AchievementResVO>($"/api/achievements/{id}/receive");
        }

        /// <summary>
        /// [POST] 期間ごとの実績報酬一括受け取り; term_type is sent as its number.
        /// </summary>
        public Promise<AchievementResVO> ReceiveAll(TermType termType)
        {
            var param = new ReceiveAllParam(termType);
            return loader.PostJsonPromise<AchievementResVO>("/api/achievements/receive_all", param.json);
        }

        [Serializable]
        private class ReceiveAllParam : BaseParam
        {
            public TermType term_type;

            public ReceiveAllParam(TermType termType)
            {
                term_type = termType;
            }
        }
    }
}
