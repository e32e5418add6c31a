/*
 * Fills one member row of a chat group list from a ChatMemberInfo and activates it. The row's
 * button sends the member's id to the info's showProfile callback, and Hide simply deactivates the
 * row.
 */
namespace Scenes.Chat
{
    using Core;
    using Shared;
    using UnityEngine;
    using UnityEngine.UI;

    public class ChatGroupMemberCell : BaseScript
    {
        [SerializeField] Image titleIcon = null;
        [SerializeField] Text playerName = null;
        [SerializeField] Text lastLoginAt = null;
        [SerializeField] Text comment = null;
        [SerializeField] Button button = null;

        public void Init() {}

        public void Show(ChatMemberInfo info)
        {
            titleIcon.sprite = info.titleIcon;
            playerName.text = info.vo.name;
            // The login time text comes preformatted from the member's LoginAtStr.
            lastLoginAt.text = $"最終ログイン: {info.vo.LoginAtStr}";
            comment.SetTextWithOmission(info.vo.comment);
            button.SetListener(()=> { info.showProfile(info.vo.id); });
            SetActive(true);
        }

        public void Hide() => SetActive(false);
    }
}
