/*
 * Confirmation dialog for leaving a group. Init puts the group name into the message and makes the
 * background and back button close the dialog, while the leave button hides the dialog first and
 * then invokes the supplied callback.
 */
namespace Scenes.Chat
{
    using Core;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class GroupLeaveDialog : BaseScript
    {
        [SerializeField] Button background = null;
        [SerializeField] Text confirmText = null;
        [SerializeField] Button backButton = null;
        [SerializeField] Button leaveButton = null;

        public void Init(string groupName, Action onClickLeaveButton)
        {
            background.SetListener(Hide);
            confirmText.text = $"{groupName}から退出します。";
            backButton.SetListener(Hide);
            leaveButton.SetListener(() =>
            {
                Hide();
                onClickLeaveButton();
            });
        }

        public void Show() => SetActive(true);
        public void Hide() => SetActive(false);
    }
}
