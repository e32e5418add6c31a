/*
 * Sets up one friend row in the invite dialog. The row is either disabled with a reason text, or
 * it gets an active toggle that adds the friend to the dialog's invite list or removes them. A
 * long tap opens the friend's profile and sets a flag, so toggle changes made during that press
 * are ignored until release clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Linq;
using Core;
using Core.VO;
using Shared;
using Scenes.Profile;

namespace Scenes.Chat
{
  public class ChatPlayerCell : BaseScript
  {
    [SerializeField] private Image titleIcon;
    [SerializeField] private Text playerName;
    [SerializeField] private Text lastLoginAt;
    [SerializeField] private Toggle toggle;
    [SerializeField] private LongTap longTap;
    [SerializeField] private Image focus;
    [SerializeField] private Image check;
    [SerializeField] private Image requirement;
    [SerializeField] private Text requirementText;
    [SerializeField] private GroupMemberInviteDialog inviteDialog;
    private bool longTapInvoked;

    public void Init(ChatMemberInfo info)
    {
      titleIcon.sprite = info.titleIcon;
      playerName.text = info.vo.name;
      lastLoginAt.text = info.vo.LoginAtStr;
      longTap.onLongTap = () => {
        longTapInvoked = true;
        info.showProfile(info.vo.id);
      };
      longTap.onRelease = () => {
        longTapInvoked = false;
      };
      // The checks run in order and the first match wins: already a member, then the friend's
      // group count at or over the limit, then no room left in the group. A friend who is already
      // picked stays active even when no room is left, so the pick can still be undone.
      if (inviteDialog.memberIds.Contains(info.vo.id)) {
        Deactivete();
        requirementText.text = "すでにグループのメンバーです";
      } else if (info.vo.chat_group_num >= inviteDialog.maxChatGroupNum) {
        Deactivete();
        requirementText.text = "フレンドのチャットグループ数が\n上限を超えています";
      } else if (!inviteDialog.canInviteMember && !inviteDialog.inviteMemberIds.Contains(info.vo.id)) {
        Deactivete();
        requirementText.text = "メンバー数上限を超えています";
      } else {
        Activate();
        // Listeners are cleared before isOn is set, because setting isOn raises onValueChanged.
        // Otherwise a listener left from an earlier Init would change the invite list.
        toggle.onValueChanged.RemoveAllListeners();
        toggle.isOn = inviteDialog.inviteMemberIds.Contains(info.vo.id);
        focus.SetActive(toggle.isOn);
        check.SetActive(toggle.isOn);
        toggle.SetListener((isOn) => {
          if (longTapInvoked) {
            return;
          }
          if (isOn) {
            inviteDialog.AddInviteMember(info.vo);
          } else {
            inviteDialog.RemoveInviteMember(info.vo);
          }
          inviteDialog.scene.cri.Play(1);
          focus.SetActive(isOn);
          check.SetActive(isOn);
        });
      }
    }

    private void Deactivete()
    {
      requirement.SetActive(true);
      toggle.onValueChanged.RemoveAllListeners();
      toggle.isOn = false;
      toggle.enabled = false;
      focus.SetActive(false);
      check.SetActive(false);
    }

    private void Activate()
    {
      toggle.enabled = true;
      requirement.SetActive(false);
    }
  }
}
