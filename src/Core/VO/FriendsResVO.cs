/*
 * Friend list response with friends, application and approval players, and the cap for each list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.VO
{
    [Serializable]
    public class FriendsResVO : BaseVO
    {
        public List<FriendVO> friends;
        public List<FriendVO> application_players;
        public List<FriendVO> approval_players;
        public int max_friend_num;
        public int max_friend_application_num;
        public int max_friend_approval_num;

        /// <summary>
        /// The count properties read the lists directly, so each list must be present in the
        /// response before they are used.
        /// </summary>
        public int FriendNum
        {
            get { return friends.Count; }
        }

        public int ApplicationNum
        {
            get { return application_players.Count; }
        }

        public int ApprovalNum
        {
            get { return approval_players.Count; }
        }
    }
}
