/*
 * Wraps the present endpoints. It lists presents of one reward type through a GET query, and
 * claims one present or all presents through a POST JSON body. Every method returns the loader's
 * promise without handling it. Each one resolves to a `PresentsResVO`, which carries both present
 * lists, counts and player data.
 */
using System;
using System.Collections.Generic;
using Shared;
using UnityEngine;
using Core;
using Core.VO;


namespace Proxies
{
    /// <summary>
    /// プレゼントのAPIを処理します
    /// </summary>
    public class PresentProxy : BaseProxy
    {
        /// <summary>
        /// プレゼントの取得
        /// </summary>
        public Promise<PresentsResVO> Get(RewardType presentType)
        {
            // The reward type is sent as its integer enum value in the query options. For example,
            // a type whose value is 2 is sent as `present_type` "2".
            var options = new Dictionary<string, string>
            {
                { "present_type", ((int)presentType).ToString() },
            };
            // show_presents
            var promise = App.loader.GetJsonPromise<PresentsResVO>("/api/presents/show_presents", options);
            return promise;
        }
        
        /// <summary>
        /// プレゼントを受け取る
        /// </summary>
        public Promise<PresentsResVO> Receive(int present_id, RewardType presentType)
        {
            // receive.PresentParam
            var param = new PresentParam(present_id, presentType).json;
            // receive
            var promise = App.loader.PostJsonPromise<PresentsResVO>("/api/presents/receive", param);
            return promise;
        }
        
        /// <summary>
        /// プレゼントを受け取る
        /// ※全部受け取るやつね
        /// </summary>
        public Promise<PresentsResVO> ReceiveAll(RewardType presentType)
        {
            // Unlike `Receive`, the body carries only the reward type and no present id.
            var param = new AllPresentParam(presentType).json;
            var promise = App.loader.PostJsonPromise<PresentsResVO>("/api/presents/receive_all", param);
            return promise;
        }
        
        
        /// <summary>
        /// Body for claiming one present: the present id, plus the reward type stored as its
        /// integer value.
        /// </summary>
        [Serializable]
        private class PresentParam : BaseParam
        {
            public int present_id;
            public int present_type;

            public PresentParam(int present_id, RewardType presentType)
            {
                this.present_id = present_id;
                this.present_type = (int)presentType;
            }
        }
        
        [Serializable]
        private class AllPresentParam : BaseParam
        {
            public int present_type;
            public AllPresentParam(RewardType presentType)
            {
                this.present_type = (int)presentType;
            }
        }
    }
}
