/*
 * Client calls for the friend list and friend requests. Every change sends the target player's id
 * in a FriendParam body and gets back the whole FriendsResVO, so the reply can replace held friend
 * data rather than patch it. Lookup by profile id is a GET with a query value that returns a
 * single FriendVO.
 */
using Core;
using Core.VO;
using Shared;
using System;
using UnityEngine;

namespace Proxies
{
    public class FriendProxy : BaseProxy
    {
        public FriendProxy()
        {
        }

        /// <summary>
        /// Shared body for all five change requests, holding only target_player_id.
        /// </summary>
        [Serializable]
        private class FriendParam : BaseParam
        {
            public int target_player_id;

            public FriendParam(int targetPlayerId)
            {
                target_player_id = targetPlayerId;
            }
        }

        public Promise<FriendsResVO> Get()
        {
            return App.loader.GetJsonPromise<FriendsResVO>("/api/friends", null);
        }

        public Promise<FriendsResVO> AddApplication(int target_player_id)
        {
            return App.loader.PostJsonPromise<FriendsResVO>("/api/friends/add_application",
                new FriendParam(target_player_id).json);
        }

        public Promise<FriendsResVO> RemoveApplication(int target_player_id)
        {
            return App.loader.PostJsonPromise<FriendsResVO>("/api/friends/remove_application",
                new FriendParam(target_player_id).json);
        }

        public Promise<FriendsResVO> AcceptApproval(int target_player_id)
        {
            return App.loader.PostJsonPromise<FriendsResVO>("/api/friends/accept_approval",
                new FriendParam(target_player_id).json);
        }

        public Promise<FriendsResVO> RejectApproval(int target_player_id)
        {
            return App.loader.PostJsonPromise<FriendsResVO>("/api/friends/reject_approval",
                new FriendParam(target_player_id).json);
        }

        public Promise<FriendsResVO> RemoveFriend(int target_player_id)
        {
            return App.loader.PostJsonPromise<FriendsResVO>("/api/friends/remove_friend",
                new FriendParam(target_player_id).json);
        }

        /// <summary>
        /// Unlike the other calls, this takes a profile id string rather than a numeric player id
        /// and returns one player.
        /// </summary>
        public Promise<FriendVO> Search(string profile_id)
        {
            var dic = new System.Collections.Generic.Dictionary<string, string>();
            dic.Add("profile_id", profile_id);
            return App.loader.GetJsonPromise<FriendVO>("/api/friends/search_by_profile_id", dic);
        }
    }
}
