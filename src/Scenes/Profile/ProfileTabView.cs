/*
 * Fills the profile card from a ProfileVO and handles inline editing of the name and the comment.
 * Init branches on whether the profile is the viewer's own. An own profile gets name, comment and
 * title edit controls and the ID copy button, while another player's profile shows the last login
 * and a friend state. Edits go through the parent ProfileScene, which calls the server, and the
 * card text is replaced with the server's value only in the success callback. A single defaultText
 * field holds the pre-edit value for whichever editor was opened last.
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Profile
{
    public class ProfileTabView : BaseScript
    {
        [SerializeField] Text myUsernameText;
        [SerializeField] Button webGLUserNameEditButton;
        [SerializeField] WebGLNativeInputField webGLEditUserNameField;
        [SerializeField] Text webGLEditingUserNameText;
        [SerializeField] Button webGLUserNameSubmitButton;

        [SerializeField] Text otherUserNameText;
        [SerializeField] Text lastLoginText;
        [SerializeField] Image titleIcon;
        [SerializeField] Button iconChangeButton;
        [SerializeField] Button friendRequestButton;
        [SerializeField] GameObject friendIcon;
        [SerializeField] Number rank;
        [SerializeField] Image rankExpBar;
        [SerializeField] Text rankExpText;
        [SerializeField] GameObject profileId;
        [SerializeField] Text profileIdText;
        [SerializeField] Button idCopyButton;
        [SerializeField] GameObject webGLCommentGO;
        [SerializeField] Text webGLCommentText;
        [SerializeField] Button webGLCommentEditButton;
        [SerializeField] WebGLNativeInputField webGLEditCommentField;
        [SerializeField] Button webGLCommentSubmitButton;
        private string defaultText;

        public ProfileVO profileVO;
        ProfileScene _scene;
        /// <summary>
        /// Finds the parent scene on first use and caches it; the button listeners call into it.
        /// </summary>
        ProfileScene scene
        {
            get
            {
                if (_scene == null)
                {
                    _scene = GetComponentInParent<ProfileScene>();
                }
                return _scene;
            }
        }

        public void Init(ProfileVO profileVO, SceneAssets assets)
        {
            this.profileVO = profileVO;
            webGLEditUserNameField.maxLength = 8;
            webGLEditCommentField.maxLength = 30;

            // The name editor is gated on IsMine, while the comment editor further down is gated
            // on a direct id match with App.core.player.
            if (profileVO.IsMine)
            {
                myUsernameText.SetActive(true);
                myUsernameText.text = profileVO.player.name;
                myUsernameText.SetActive(true);
                otherUserNameText.SetActive(false);
                webGLUserNameEditButton.SetListener(ShowUserNameEditFieldWebGL);
                webGLUserNameEditButton.SetActive(true);
            }
            else
            {
                otherUserNameText.text = profileVO.player.name;
                otherUserNameText.SetActive(true);
                myUsernameText.SetActive(false);
                lastLoginText.text = profileVO.LoginAtStr;
            }
            titleIcon.sprite = assets.Find<Sprite>(profileVO.player.title.icon_path);
            // The friend state is checked in order: own profile, already friends, request already
            // sent, otherwise an active request button. The first match wins.
            if (profileVO.IsMine)
            {
                friendIcon.SetActive(false);
                friendRequestButton.SetActive(false);
                iconChangeButton.SetListener(scene.ShowTitleChangeView);
                iconChangeButton.SetActive(true);
            }
            else if (profileVO.friend_flg)
            {
                iconChangeButton.SetActive(false);
                friendRequestButton.SetActive(false);
                HideCopyButton();

                friendIcon.SetActive(true);
            }
            else if (profileVO.applied_flg)
            {
                iconChangeButton.SetActive(false);
                friendRequestButton.SetActive(true);
                // Shows the button, but in its disabled, already-sent form.
                DisableFriendRequestButton();
                HideCopyButton();
            }
            else
            {
                iconChangeButton.SetActive(false);
                friendIcon.SetActive(false);
                friendRequestButton.SetActive(true);
                friendRequestButton.SetListener(() =>
                {
                    scene.AddFriendApplication(profileVO.player.id);
                });
            }
            rank.SetNum(profileVO.player.rank.rank);
            // A next_exp of 0 is treated as having no next rank: the bar is empty and the text is
            // a placeholder, which also avoids dividing by zero. Otherwise, for example, exp 30
            // with next_exp 120 gives fillAmount 0.25 and the text 30/120.
            if (profileVO.player.rank.next_exp == 0)
            {
                rankExpBar.fillAmount = 0;
                rankExpText.text = "----/----";
            }
            else
            {
                rankExpBar.fillAmount = ((float)profileVO.player.rank.exp / (float)profileVO.player.rank.next_exp);
                rankExpText.text = profileVO.player.rank.exp.ToString() + "/" + profileVO.player.rank.next_exp.ToString();
            }
            if (profileVO.IsMine)
            {
                profileIdText.text = profileVO.profile_id;
                profileId.SetActive(true);
                idCopyButton.SetActive(true);
                // Copies the friend ID to the clipboard and confirms with a success message that
                // includes the ID.
                idCopyButton.SetListener(() =>
                {
                    UniClipboard.SetText(profileVO.profile_id);
                    App.layer.modal.ShowSuccessMessage("クリップボードに フレンドID: " + profileVO.profile_id + " をコピーしました");
                });
            }
            else
            {
                profileId.SetActive(false);
                idCopyButton.SetActive(false);
            }

            webGLCommentGO.SetActive(true);
            webGLCommentText.text = profileVO.comment;
            // The comment editor starts hidden and disabled until the edit button opens it.
            webGLEditCommentField.SetActive(false);
            webGLEditCommentField.enabled = false;
            if (profileVO.player.id == App.core.player.id)
            {
                webGLCommentEditButton.SetListener(ShowCommentEditFieldWebGL);
                webGLCommentEditButton.SetActive(true);
            }
            else
            {
                webGLCommentEditButton.SetActive(false);
            }
        }

        //ユーザー名入力、名前変更とか
        void ShowUserNameEditFieldWebGL()
        {
            // Stores the current name so that submitting it unchanged, or blank, closes the editor
            // without a server call.
            defaultText = myUsernameText.text;
            myUsernameText.SetActive(false);
            webGLEditUserNameField.SetActive(true);
            webGLEditUserNameField.text = myUsernameText.text;
            webGLEditUserNameField.onValueChanged.RemoveAllListeners();

            webGLUserNameSubmitButton.SetListener(() =>
            {
                if(webGLEditUserNameField.text != string.Empty && webGLEditUserNameField.text != defaultText)
                {
                    // The label takes the server's returned name, and the editor closes only on
                    // success. On failure the scene's ShowErrorMsg runs and the editor stays open.
                    scene.ChangeName(webGLEditUserNameField.text, (vo) => {
                        myUsernameText.text = vo.new_name;
                        HideUserNameEditFieldWebGL();
                    });
                }
                else
                {
                    HideUserNameEditFieldWebGL();
                }
            });
        }
        //ユーザー名変更終わり、ボタンとか表示を戻してあげる
        void HideUserNameEditFieldWebGL()
        {
            // Restores the name label and clears defaultText so that the next editor opened stores
            // its own starting value.
            myUsernameText.SetActive(true);
            webGLEditUserNameField.SetActive(false);
            defaultText = string.Empty;
        }

        //プロフコメント編集

        void ShowCommentEditFieldWebGL()
        {
            // Unlike the name editor, an empty comment can be submitted; only unchanged text skips
            // the server call. The field background is tinted while editing and set back to white
            // when the editor closes.
            defaultText = webGLCommentText.text;
            webGLEditCommentField.SetActive(true);
            webGLEditCommentField.text = webGLCommentText.text;
            webGLEditCommentField.enabled = true;
            webGLEditCommentField.GetComponent<Image>().color = new Color32(240,240,240,255);
            webGLCommentGO.SetActive(false);
            webGLCommentSubmitButton.SetActive(true);

            webGLCommentSubmitButton.SetListener(() =>
            {
                if (webGLEditCommentField.text != defaultText)
                {
                    // The comment text is replaced with the server's value, and the editor closes
                    // only on success.
                    scene.ChangeComment(webGLEditCommentField.text, (vo) => {
                        webGLCommentText.text = vo.comment;
                        HideCommentEditFieldWebGL();
                    });
                }
                else
                {
                    HideCommentEditFieldWebGL();
                }
            });
        }
        void HideCommentEditFieldWebGL()
        {
            webGLCommentGO.SetActive(true);
            webGLEditCommentField.enabled = false;
            webGLEditCommentField.SetActive(false);
            webGLCommentSubmitButton.SetActive(false);
            webGLEditCommentField.GetComponent<Image>().color = Color.white;
            defaultText = string.Empty;
        }

        /// <summary>
        /// Marks the request as sent by relabelling the button's child text and making the button
        /// non-interactive. It is used both at Init for profiles with applied_flg set and after a
        /// successful request.
        /// </summary>
        public void DisableFriendRequestButton()
        {
            friendRequestButton.GetComponentInChildren<Text>().text = "申請済";
            friendRequestButton.SetInteractable(false);
        }

        public void ChangeTitleIcon(Sprite icon)
        {
            titleIcon.sprite = icon;
        }

        /// <summary>
        /// Called again after a stamp greeting is sent, whether or not it succeeded, and by
        /// HideStampView.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            ShowCopyButton();
        }

        public void ShowCopyButton()
        {
        }

        public void HideCopyButton()
        {
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            HideCopyButton();
        }

        public override void Dispose()
        {
            HideCopyButton();
        }
    }
}
