/*
 * Defines the row model and the row view for the greeting list on a profile. GreetingInfo is built
 * once per greeting: it resolves the title and stamp sprites from the scene assets and precomputes
 * the row height, which GreetingListView returns as the cell height. GreetingListCell fills a
 * reused row from a GreetingInfo. It picks which buttons to show by comparing the current player's
 * id with the profile owner and the sender, and it routes deletion back through the stored
 * callback.
 */
using Core;
using Core.VO;
using Shared;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Profile
{
    public class GreetingInfo
    {
        public GreetingVO greeting;
        public Sprite title_asset;
        public Sprite stamp_asset;
        public int profile_player_id;
        public Action<GreetingInfo> deleteGreeting;
        public float textHeight;
        public float height;

        public GreetingInfo(GreetingVO greeting, SceneAssets assets, int profile_player_id, Action<GreetingInfo> deleteGreeting, TextGenerationSettings setting)
        {
            this.greeting = greeting;
            this.title_asset = assets.Find<Sprite>(greeting.sender.title.icon_path);
            // Only stamp greetings look up a stamp sprite. For text greetings stamp_asset stays
            // null, and the cell never reads it.
            if(greeting.message_type == GreetingVO.MessageType.Stamp)
            {
                this.stamp_asset = assets.Find<Sprite>(greeting.stamp.path);
            }
            this.profile_player_id = profile_player_id;
            this.deleteGreeting = deleteGreeting;

            // Any other message type leaves both heights at zero.
            switch (greeting.message_type)
            {
                case GreetingVO.MessageType.Text:
                    var gen = new TextGenerator();
                    gen.Populate(greeting.body, setting);
                    // The height comes from the body's wrapped line count. Three lines give
                    // 3*22+36 = 102 for the body background and 142 for the row. One line gives
                    // 58, which the 110 floor lifts to a row height of 110.
                    textHeight = gen.lineCount * 22 + 36;
                    height = Math.Max(textHeight + 40, 110);
                    break;
                case GreetingVO.MessageType.Stamp:
                    textHeight = 196;
                    height = 236;
                    break;
            }
        }
    }

    public class GreetingListCell : TableViewCell<GreetingInfo>
    {
        [SerializeField]
        private Image titleIcon = null;

        [SerializeField]
        private Button userProfileButton = null;

        [SerializeField]
        private Text userName = null;

        [SerializeField]
        private RectTransform bodyBg = null;

        [SerializeField]
        private Text greetingText = null;

        [SerializeField]
        private Text dateTimeText = null;

        [SerializeField]
        private Image stamp = null;

        [SerializeField]
        private Button deleteButton = null;

        public override void UpdateContent(GreetingInfo info)
        {
            titleIcon.sprite = info.title_asset;
            // The profile link appears only when the owner views their own profile and the
            // greeting came from someone else. A visitor never sees it, and the owner never links
            // to themselves.
            if (App.core.player.id == info.profile_player_id
                && App.core.player.id != info.greeting.sender.id)
            {
                userProfileButton.SetActive(true);
                userProfileButton.SetListener(() =>
                {
                    scene.LoadOtherProfile(info.greeting.sender.id);
                });
            }
            else
            {
                userProfileButton.SetActive(false);
            }
            // The body background keeps its width and takes the precomputed text height, which is
            // the same value the row height was derived from.
            this.bodyBg.sizeDelta = new Vector2(this.bodyBg.sizeDelta.x, info.textHeight);
            userName.text = info.greeting.sender.name;
            switch (info.greeting.message_type)
            {
                case GreetingVO.MessageType.Text:
                    this.greetingText.text = info.greeting.body;
                    this.greetingText.SetActive(true);
                    this.stamp.SetActive(false);
                    break;
                case GreetingVO.MessageType.Stamp:
                    this.stamp.sprite = info.stamp_asset;
                    this.greetingText.SetActive(false);
                    this.stamp.SetActive(true);
                    break;
            }
            // Deletion is offered to the profile owner for any greeting, and to the sender for
            // their own greeting on someone else's profile.
            if(App.core.player.id == info.profile_player_id 
                || App.core.player.id == info.greeting.sender.id)
            {
                deleteButton.SetActive(true);
                deleteButton.SetListener(() =>
                {
                    info.deleteGreeting(info);
                });
            }
            else
            {
                deleteButton.SetActive(false);
            }
            // send_at is parsed each time the cell updates, using the current culture. A string
            // that cannot be parsed throws here.
            dateTimeText.text = DateTime.Parse(info.greeting.send_at).ToString("MM/dd HH:mm");
        }

        /// <summary>
        /// The scene is looked up on every access, so the cell must sit under a ProfileScene when
        /// the link is clicked.
        /// </summary>
        private ProfileScene scene { get { return GetComponentInParent<ProfileScene>(); } }
    }
}
