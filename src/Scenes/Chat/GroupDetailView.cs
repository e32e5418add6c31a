/*
 * Drives the group detail panel. Init caches the group, friends, limits and assets, finds the
 * parent ChatScene, fills the header, wires the invite, rename and leave buttons and builds the
 * member list. Each button opens a dialog whose callbacks route to ChatScene, and cached state
 * changes only inside the scene's completion callbacks.
 */
namespace Scenes.Chat
{
    using Core;
    using Core.VO;
    using Shared;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class GroupDetailView : BaseScript
    {
        [SerializeField] Text groupName = null;
        [SerializeField] Text memberNum = null;
        [SerializeField] Button inviteButton = null;
        [SerializeField] Button nameChangeButton = null;
        [SerializeField] Button leaveButton = null;
        [SerializeField] ChatMemberListView memberListView = null;
        [SerializeField] GroupMemberInviteDialog inviteDialog = null;
        [SerializeField] GroupNameDialog groupNameDialog = null;
        [SerializeField] GroupLeaveDialog groupLeaveDialog = null;

        ChatGroupVO chatGroup;
        List<ChatGroupMemberVO> friends;
        int maxChatGroupNum;
        int maxMemberNum;
        SceneAssets assets;

        ChatScene scene;

        public void Init(ChatGroupVO chatGroup, List<ChatGroupMemberVO> friends, int maxMemberNum, int maxChatGroupNum, SceneAssets assets)
        {
            scene = GetComponentInParent<ChatScene>();
            this.chatGroup = chatGroup;
            this.friends = friends;
            this.maxMemberNum = maxMemberNum;
            this.maxChatGroupNum = maxChatGroupNum;
            this.assets = assets;

            groupName.text = chatGroup.name;
            memberNum.text = $"メンバー {chatGroup.members.Count}/{30}";
            inviteButton.SetListener(ShowInviteDialog);
            nameChangeButton.SetListener(ShowGroupNameDialog);
            leaveButton.SetListener(ShowLeaveGroupDialog);

            // Each member is wrapped with OnClickMemberCell as its profile callback, then the
            // members are split into rows of two for the list view.
            memberListView.Init(DevideList(chatGroup.members.Select(member => new ChatMemberInfo(member, assets, OnClickMemberCell)).ToList(), 2));
        }

        void OnClickMemberCell(int player_id)
        {
            // Clicking a member in this list plays a sound through the scene before showing the
            // profile; the invite dialog's profile callback skips the sound.
            scene.cri.Play(1);
            scene.ShowProfile(player_id);
        }

        void ShowInviteDialog()
        {
            // The dialog gets only the current member ids, which it adds to its pending selection
            // when checking against maxMemberNum.
            inviteDialog.Init
            (
                chatGroup.members.Select(member => member.id).ToList(),
                friends,
                maxMemberNum,
                maxChatGroupNum,
                assets,
                InviteMembers,
                player_id => { scene.ShowProfile(player_id); }
            );
            inviteDialog.Show();
        }

        void InviteMembers(List<int> player_ids)
        {
            // The dialog is closed only when the scene calls this completion, so it stays open
            // until the invite is reported done.
            scene.InviteMembers(player_ids, () =>
            {
                inviteDialog.Hide();
            });
        }

        public void UpdateMembers()
        {
            memberNum.text = $"メンバー {chatGroup.members.Count}/{30}";
            memberListView.Init(DevideList(chatGroup.members.Select(member => new ChatMemberInfo(member, assets, OnClickMemberCell)).ToList(), 2));
        }

        public void UpdateTitleIcon()
        {
        }

        void ShowGroupNameDialog()
        {
            groupNameDialog.Init(chatGroup.name, ChangeGroupName);
            groupNameDialog.Show();
        }

        void ChangeGroupName(string newGroupName)
        {
            // The cached name and header text are updated inside the scene's completion callback,
            // not before, so they change only once the scene reports the rename done.
            scene.ChangeGroupName(newGroupName, () =>
            {
                chatGroup.name = newGroupName;
                groupName.text = newGroupName;
                groupNameDialog.Hide();
            });
        }

        void ShowLeaveGroupDialog()
        {
            groupLeaveDialog.Init(chatGroup.name, scene.LeaveGroup);
            groupLeaveDialog.Show();
        }

        /// <summary>
        /// Splits srcList in order into lists of divideNum items; five members with divideNum 2
        /// give rows of sizes 2, 2 and 1, and an empty list gives no rows.
        /// </summary>
        List<List<ChatMemberInfo>> DevideList(List<ChatMemberInfo> srcList, int divideNum) => srcList.Select((v, i) => new { v, i }).GroupBy(v => v.i / divideNum).Select(g => g.Select(v => v.v).ToList()).ToList();

        public void Show() => SetActive(true);
        public void Hide() => SetActive(false);
    }
}
