/*
 * Fills one reusable icon cell of the garden item lists from a GardenItemVO: its icon, name, tap
 * handlers, frame sprite, and the extra buttons and markers each item type needs. SetData stores
 * the item and then branches on item_type. Rooms go to SetGardenRoomData and return early.
 * Characters get an avatar sub-button. Objects get an info button and a frame chosen by placement
 * state. Every non-room item ends by showing one of two "placed" markers. Because
 * IconListChildView calls SetData again on the same cell for other items, each branch also
 * switches off the widgets the other types may have turned on.
 */
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Scenes.Garden
{
    public class GardenSelectItem : MonoBehaviour
    {
        [SerializeField]
        protected Image frame;
        [SerializeField]
        protected Image iconImage;
        [SerializeField]
        protected Text iconName;
        [SerializeField]
        protected Button button;
        [SerializeField]
        protected Image putIcon;
        [SerializeField]
        protected Image putIconUnit;
        [SerializeField]
        protected Sprite normalFrame;
        [SerializeField]
        protected Sprite putFrame;
        [SerializeField]
        protected Sprite disableFrame;
        [SerializeField]
        protected Sprite avatarButton;
        [SerializeField]
        protected Sprite avatarDefaultButton;
        [SerializeField]
        protected Image levelUpImage;
        [SerializeField]
        protected Button subButton;
        [SerializeField]
        protected Image subButtonIcon;
        [SerializeField]
        protected Image subButtonFrame;
        [SerializeField]
        protected Button infoButton;

        /// <summary>
        /// Set by SetData and read back by the selectors' OnSelectItem and OnSubClick, which get
        /// this cell and use vo to know which item was tapped.
        /// </summary>
        public GardenItemVO vo { get; protected set; }

        public virtual void SetData(GardenVO gardenVO, GardenItemVO vo, GardenAssets assets, System.Action<GardenSelectItem> onClick, System.Action<GardenSelectItem> onSubClick)
        {
            this.vo = vo;
            this.iconImage.sprite = vo.FindIcon(assets);

            if (button != null)
            {
                // Registered before the type branches, so every item is tappable; for the current
                // room SetGardenRoomData removes the listener again.
                this.button.SetListener(() => onClick(this));
            }

            // Rooms return at the end of this block, so they skip the sub-button, info-button,
            // frame and put-icon code below; their frame and info button are set only in
            // SetGardenRoomData.
            if (vo.item_type == GardenItemType.Room)
            {
                SetGardenRoomData(gardenVO, onClick, onSubClick);

                // The graphic_code picks a hex colour passed to Coloring for the name; any other
                // code, including null, falls to default and shows the plain name.
                switch (vo.graphic_code)
                {
                    case "red":
                        this.iconName.text = vo.name.Coloring("#c70a0a");
                        break;
                    case "blue":
                        this.iconName.text = vo.name.Coloring("#1342b7");
                        break;
                    case "green":
                        this.iconName.text = vo.name.Coloring("#1b550a");
                        break;
                    default:
                        this.iconName.text = vo.name;
                        break;
                }
                return;
            }
            else {
                this.iconName.text = vo.name;
            }

            if (vo.item_type == GardenItemType.Char)
            {
                subButton.SetListener(() => onSubClick(this));
                subButton.SetActive(true);

                var unitVO = vo as GardenUnitVO;

                // Changing the avatar is offered only when there is more than one to choose from;
                // with a single avatar the sub-button stays visible but is not interactable and
                // its frame turns gray.
                var canAvarChange = unitVO.available_avatars.Count > 1;
                subButton.interactable = canAvarChange;
                subButtonFrame.color = canAvarChange ? Color.white : Color.gray;

                // A default avatar uses its own frame sprite with no icon; any other avatar shows
                // its icon inside the normal avatar frame.
                if (unitVO.avatar.default_flg)
                {
                    subButtonFrame.sprite = avatarDefaultButton;
                    subButtonIcon.sprite = null;
                }
                else
                {
                    var icon = unitVO.avatar.FindIcon(assets);
                    subButtonFrame.sprite = avatarButton;
                    subButtonIcon.sprite = icon;
                }
            }
            else
            {
                // The null checks let prefabs that lack the sub-button or its icon use this class;
                // the icon is cleared so a cell reused from a character drops the old avatar icon.
                if (subButton != null)
                {
                    subButton.SetActive(false);
                }
                if (subButtonIcon != null)
                {
                    // クリア
                    subButtonIcon.sprite = null;
                }
            }

            if (vo.item_type == GardenItemType.Object)
            {
                var objVO = vo as GardenObjectVO;
                // Only these three object types show the info button, which is bound to
                // onSubClick, and the level-up badge, which appears when can_level_up is set.
                switch (objVO.garden_object_type)
                {
                    // 進化可能・強化可能・衣装変更可能は情報ボタンを表示
                    case GardenObjectType.Upgradable:
                    case GardenObjectType.StatusUp:
                    case GardenObjectType.Generatable:
                        infoButton.SetListener(()=> onSubClick(this));
                        infoButton.SetActive(true);
                        levelUpImage.SetActive(objVO.can_level_up);
                        break;

                    default:
                        infoButton.SetActive(false);
                        levelUpImage.SetActive(false);
                        break;
                }

                // The frame is chosen in priority order: disable gives putFrame, then exist_other
                // gives disableFrame. Otherwise garden_code 0 or a match with the current garden
                // gives normalFrame. Example: garden_code 3 while the current garden is 5 gives
                // disableFrame.
                if (vo.disable)
                {
                    this.frame.sprite = this.putFrame;
                }
                else if (vo.exist_other)
                {
                    this.frame.sprite = this.disableFrame;
                }
                else
                {
                    // 建物は現在のエリアに設置されているかどうかで色を変える
                    if (objVO.garden_code == 0)
                    {
                        this.frame.sprite = this.normalFrame;
                    }
                    else
                    {
                        if (gardenVO.current_garden.garden_code == objVO.garden_code)
                        {
                            this.frame.sprite = this.normalFrame;
                        }
                        else
                        {
                            this.frame.sprite = this.disableFrame;
                        }
                    }
                }
            }
            else
            {
                if (this.infoButton != null)
                {
                    this.infoButton.SetActive(false);
                }
                if (this.levelUpImage != null)
                {
                    this.levelUpImage.SetActive(false);
                }
                if (this.frame != null)
                {
                    this.frame.sprite = this.normalFrame;
                }
            }

            // Characters use putIconUnit and all other types use putIcon; the one in use is shown
            // when disable or exist_other is set, and the other is hidden.
            if (vo.item_type == GardenItemType.Char)
            {
                if (this.putIconUnit != null)
                {
                    this.putIconUnit.SetActive(vo.disable || vo.exist_other);
                }
                if (this.putIcon != null)
                {
                    this.putIcon.SetActive(false);
                }
            }
            else
            {
                if (this.putIconUnit != null)
                {
                    this.putIconUnit.SetActive(false);
                }
                if (this.putIcon != null)
                {
                    this.putIcon.SetActive(vo.disable || vo.exist_other);
                }
            }
        }

        /// <summary>
        /// Looks up a child Image named "Current". If it is missing, logs an error and returns,
        /// leaving the frame and listener as SetData set them. The current room gets putFrame, the
        /// marker, a non-interactable button with no tap listener and an info button. Other rooms
        /// are selectable, and their info button is hidden in Visit mode.
        /// </summary>
        void SetGardenRoomData(GardenVO gardenVO, System.Action<GardenSelectItem> onClick, System.Action<GardenSelectItem> onSubClick)
        {
            var current = this.gameObject.FindDeep<Image>("Current");
            if (current == null)
            {
                Debug.LogError("GardenSelectItem.SetGardenRoomData, current == null");
                return;
            }
            var scene = GetComponentInParent<GardenScene>();
            if (gardenVO.current_garden.id == this.vo.id)
            {
                this.frame.sprite = this.putFrame;
                current.SetActive(true);
                button.interactable = false;

                // 今のエリアを含め編集モード
                button.onClick.RemoveAllListeners();
                infoButton.SetActive(true);
                infoButton.SetListener(() => onSubClick(this));
            }
            else
            {
                this.frame.sprite = this.normalFrame;
                current.SetActive(false);
                button.interactable = true;
                button.SetListener(() => onClick(this));
                if (scene.gardenMode == GardenMode.Visit)
                {
                    infoButton.SetActive(false);
                }
                else
                {
                    infoButton.SetActive(true);
                    infoButton.SetListener(() => onSubClick(this));
                }
            }
        }
    }
}
