/*
 * Shows and hides a terms dialog: Init wires the modal background and the cancel button to Hide
 * and the agree button to the caller's callback, and the terms button opens the URL from
 * URLUtil.GetTerms.
 */
using Core;
using Shared.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Title
{
    public class TermsDialogView : BaseScript
    {
        [SerializeField]
        private Button modal;
        [SerializeField]
        private Button cancelButton;
        [SerializeField]
        private Button agreeButton;

        public void Init(UnityAction onClickAgree)
        {
            modal.SetListener(Hide);
            cancelButton.SetListener(Hide);
            agreeButton.SetListener(onClickAgree);
        }

        public void OnClickTermsButton()
        {
            App.OpenURL(URLUtil.GetTerms());
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
