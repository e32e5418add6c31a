/*
 * Lets the user pick friends to invite into a chat group while enforcing a member limit. Init
 * stores the existing member ids and limits, clears the pending selection, and shows either the
 * friend list in rows of two or a no-friends label. AddInviteMember and RemoveInviteMember update
 * the pending ids, the count text and the invite button. The invite button hands the pending id
 * list to the caller's callback.
 */
namespace Scenes.Chat
{
    using Core;
    using Core.VO;
    using Shared;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class GroupMemberInviteDialog : BaseScript
    {
        [SerializeField] Button background = null;
        [SerializeField] Text memberNum = null;
        [SerializeField] ChatFriendListView friendListView = null;
        [SerializeField] Text noFriend = null;
        [SerializeField] Button backButton = null;
        [SerializeField] Button inviteButton = null;

        [HideInInspector] public List<int> memberIds;
        [HideInInspector] public List<int> inviteMemberIds;
        [HideInInspector] public int maxChatGroupNum;
        [HideInInspector] public int maxMemberNum;

        public ChatScene scene;

        public void Init(List<int> memberIds, List<ChatGroupMemberVO> friends, int maxMemberNum, int maxChatGroupNum, SceneAssets assets, Action<List<int>> onClickInviteButton, Action<int> showProfile)
        {
            this.memberIds = memberIds;
            this.maxChatGroupNum = maxChatGroupNum;
            this.maxMemberNum = maxMemberNum;
            // A fresh list on every Init, so selections from an earlier opening do not carry over.
            inviteMemberIds = new List<int>();

            SetMemberNum();

            if (friends.Count == 0)
            {
                friendListView.SetActive(false);
                noFriend.SetActive(true);
            }
            else
            {
                friendListView.SetActive(true);
                noFriend.SetActive(false);
                friendListView.Init(DevideList(friends.Select(member => new ChatMemberInfo(member, assets, showProfile)).ToList(), 2));
            }

            background.SetListener(Hide);
            backButton.SetListener(Hide);
            // Starts disabled because nothing is selected yet.
            inviteButton.SetInteractable(false);
            inviteButton.SetListener(() => onClickInviteButton(inviteMemberIds));
        }

        public void AddInviteMember(ChatGroupMemberVO member)
        {
            inviteMemberIds.Add(member.id);
            SetMemberNum();
            // Example: with 28 members and a limit of 30, selecting a second friend makes 30 and
            // keeps the button enabled; a third makes 31, which disables it and asks the list to
            // refresh.
            if (canInviteMember) inviteButton.SetInteractable(true);
            else
            {
                inviteButton.SetInteractable(false);
                friendListView.UpdateStatus();
            }
        }

        public void RemoveInviteMember(ChatGroupMemberVO member)
        {
            inviteMemberIds.Remove(member.id);
            SetMemberNum();
            // The button is enabled only when the selection is non-empty and within the limit.
            inviteButton.SetInteractable(inviteMemberIds.Count > 0 && canInviteMember);
            friendListView.UpdateStatus();
        }

        /// <summary>
        /// Counts pending invites plus existing members against maxMemberNum, so reaching the limit
        /// exactly is allowed.
        /// </summary>
        public bool canInviteMember => inviteMemberIds.Count + memberIds.Count <= maxMemberNum;

        void SetMemberNum() => memberNum.text = $"メンバー {memberIds.Count} <color=red>(+{inviteMemberIds.Count})</color>/{maxMemberNum}人";

        List<List<ChatMemberInfo>> DevideList(List<ChatMemberInfo> srcList, int divideNum) => srcList.Select((v, i) => new { v, i }).GroupBy(v => v.i / divideNum).Select(g => g.Select(v => v.v).ToList()).ToList();

        public void Show() => SetActive(true);
        public void Hide() => SetActive(false);
    }
}
