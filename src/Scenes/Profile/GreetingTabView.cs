/*
 * Runs the greeting tab of a profile: an 80-character text box, a send button that is enabled only
 * while the box has text, a stamp picker, and the greeting list. Sending goes through the parent
 * ProfileScene, which calls FinishSendGreeting with the created greeting. That call clears the
 * input and prepends the greeting both to the list view and to the list passed to Init. The scene
 * is found from the parent hierarchy on each access.
 */
using Core;
using Core.VO;
using Shared;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Profile
{
    public class GreetingTabView : BaseScript
    {
        [SerializeField]
        private GameObject user = null;

        [SerializeField]
        private GameObject otherUser = null;

        public int profilePlayerId { get; private set; }

        [SerializeField]
        private Button stampSelectButton = null;

        [SerializeField]
        private WebGLNativeInputField webGLGreetingTextField = null;

        [SerializeField]
        private Button sendMessageButton = null;

        [SerializeField]
        private GreetingListView listView = null;

        [SerializeField]
        private Core.StampDialogView selectStampView = null;

        private List<GreetingVO> greetings;

        public void Init(List<GreetingVO> greetings, SceneAssets assets, int profile_player_id)
        {
            this.profilePlayerId = profile_player_id;
            this.greetings = greetings;
            this.webGLGreetingTextField.text = string.Empty;
            webGLGreetingTextField.SetActive(true);
            webGLGreetingTextField.maxLength = 80;
            // Clearing the listeners first stops repeated Init calls from stacking handlers on the
            // field.
            webGLGreetingTextField.onValueChanged.RemoveAllListeners();
            webGLGreetingTextField.onValueChanged.AddListener((string str) =>
            {
                sendMessageButton.SetInteractable(webGLGreetingTextField.text != string.Empty);
            });
            // The button starts disabled to match the text emptied above.
            sendMessageButton.SetInteractable(false);
            sendMessageButton.SetListener(OnClickSendMessageButton);
            stampSelectButton.SetListener(ShowStampSelectView);
            this.listView.Init(greetings, assets, profile_player_id);
            // The stamp dialog reads its stamp lists from the scene, so the scene must have
            // stampsVO loaded before Init. A picked stamp goes straight to the scene's
            // SendStampGreeting, not through this tab.
            this.selectStampView.Init(this.scene.stampsVO.stamps, this.scene.stampsVO.recent_stamps, assets, this.scene.SendStampGreeting, this.scene.HideStampView);
        }

        private void OnClickSendMessageButton()
        {
            scene.SendTextGreeting(profilePlayerId, webGLGreetingTextField.text, FinishSendGreeting);
        }

        public void FinishSendGreeting(GreetingVO vo)
        {
            this.webGLGreetingTextField.text = string.Empty;
            this.sendMessageButton.SetInteractable(false);
            this.listView.AddGreeting(vo);
            // This is the same list object given to Init, so the caller's list also gains the
            // greeting. The list view keeps its own separate GreetingInfo rows.
            this.greetings.Insert(0, vo);
        }

        private void ShowStampSelectView()
        {
            this.selectStampView.Show();
        }

        public void Show()
        {
            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }

        private ProfileScene scene { get { return GetComponentInParent<ProfileScene>(); } }
    }
}
