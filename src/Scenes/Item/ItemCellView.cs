/*
 * Draws one item as an icon cell with background, rarity frame, attribute icon, count, name and
 * focus frame. SetData fills these parts from the item, using the icon asset component on the same
 * object, stores the three callbacks, rescales children and rebinds the button. SetEvolveItem and
 * SetGeneratableItem fill or hide only some of the parts. Focus, UnFocus and Default drive the
 * cell's Animator.
 */
using Core;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Item
{
    public class ItemCellView : BaseScript
    {
        [SerializeField] Image bg;
        [SerializeField] Image icon;
        [SerializeField] Image frame;
        [SerializeField] Image attrIcon;
        [SerializeField] Image focusFrame;
        [SerializeField] Number num;
        [SerializeField] Button button;
        [SerializeField] GameObject nameGroup;
        [SerializeField] Text itemName;
        [SerializeField] Image expBonus;
        [SerializeField] Image unSelectableMask;

        // リストビューはこれの種類と数をベースに構成されている
        [HideInInspector] public Core.VO.ItemVO itemVO;
        
        /// <summary>
        /// 初期化時にコールバックを渡されたらその通りに処理し
        /// </summary>
        public UnityAction<ItemCellView> onInit;

        /// <summary>
        /// クリック時にコールバックを渡されたらその通りに処理
        /// </summary>
        public UnityAction<ItemCellView> onClick;

        /// <summary>
        /// SetData stores this callback, but no listener in this class invokes it.
        /// </summary>
        public UnityAction<ItemCellView> onLongTap;

        /// <summary>
        /// These are target on-screen scales. SetIconSize divides them by the cell's own scale.
        /// </summary>
        private float defaultAttrIconScale = 0.32f;
        private float defaultNumScale = 0.44f;

        /// <summary>
        /// It is fetched with GetComponent on every access, so the same GameObject must also carry
        /// an ItemIconAssets.
        /// </summary>
        private ItemIconAssets iconAssets
        {
            get { return GetComponent<ItemIconAssets>(); }
        }

        public void SetData(Core.VO.ItemVO itemVO, Sprite icon, bool showNum,
            UnityAction<ItemCellView> onInit = null, UnityAction<ItemCellView> onClick = null,
            UnityAction<ItemCellView> onLongTap = null)
        {
            this.itemVO = itemVO;

            // 共通の設定
            bg.sprite = iconAssets.GetBg(itemVO.rarity_type);
            if (itemVO.attribute_type == AttrType.None)
            {
                attrIcon.SetActive(false);
            }
            else
            {
                attrIcon.sprite = iconAssets.GetAttrIcon(itemVO.attribute_type);
                attrIcon.SetActive(true);
            }
            
            // The frame is reactivated because HideInfo, HideFrame or SetGeneratableItem may have
            // hidden it on a reused cell.
            frame.sprite = iconAssets.GetFrameIcon(itemVO.rarity_type);
            frame.SetActive(true);

            // 個別の設定
            this.icon.sprite = icon;
            itemName.text = itemVO.name;

            this.onInit = onInit;
            this.onClick = onClick;
            this.onLongTap = onLongTap;

            SetIconSize();

            ShowInfo(showNum);

            // Listeners are removed in both branches, so a reused cell never fires the previous
            // item's callback.
            if (onClick != null)
            {
                // コールバックがあったらコールバック
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => onClick(this));
            }
            else
            {
                button.onClick.RemoveAllListeners();
            }

            // onInit runs last, after every part is set, so it sees the finished cell.
            if (onInit != null)
            {
                onInit(this);
            }
        }

        /// <summary>
        /// Only the item, icon sprite and click listeners are reset; visibility and the stored
        /// callbacks stay until the next SetData.
        /// </summary>
        public void Clear()
        {
            itemVO = null;
            icon.sprite = null;
            button.onClick.RemoveAllListeners();
        }

        void SetIconSize()
        {
            // For example, with the cell at x scale 0.5 the attribute icon gets 0.32 / 0.5 = 0.64
            // and the count gets 0.44 / 0.5 = 0.88. Only the x scale is read, and the two-argument
            // Vector3 sets z to 0.
            float defaultScale = GetComponent<RectTransform>().localScale.x;

            float attrIconScale = defaultAttrIconScale / defaultScale;
            attrIcon.GetComponent<RectTransform>().localScale = new Vector3(attrIconScale, attrIconScale);
            float numScale = defaultNumScale / defaultScale;
            num.GetComponent<RectTransform>().localScale = new Vector3(numScale, numScale);
        }

        void ShowInfo(bool showNum)
        {
            if (showNum)
            {
                // This branch reactivates num, so a cell hidden earlier is shown again.
                num.SetNum(itemVO.num);
                num.SetActive(true);
            }
            else
            {
                num.SetActive(false);
            }
        }

        /// <summary>
        /// The Default state is replayed from its start only while the focus frame is active and
        /// enabled.
        /// </summary>
        public void Default()
        {
            if (focusFrame.isActiveAndEnabled)
            {
                GetComponent<Animator>().Play("Default", 0, 0f);
            }
        }

        /// <summary>
        /// The frame is activated first so the check can pass. It still fails if the cell itself is
        /// inactive, and then no animation plays.
        /// </summary>
        public void Focus()
        {
            focusFrame.SetActive(true);

            if (focusFrame.isActiveAndEnabled)
            {
                GetComponent<Animator>().Play("Focus", 0, 0f);
            }
        }

        /// <summary>
        /// Default is played before the frame is hidden, because the check fails once the frame is
        /// inactive.
        /// </summary>
        public void UnFocus()
        {
            if (focusFrame.isActiveAndEnabled)
            {
                GetComponent<Animator>().Play("Default", 0, 0f);
            }

            focusFrame.SetActive(false);
        }

        public void Activate(bool activate)
        {
            unSelectableMask.SetActive(!activate);
        }
        public void ShowName()
        {
            nameGroup.SetActive(true);
        }
        public void HideName()
        {
            nameGroup.SetActive(false);
        }

        public void HideAttrIcon()
        {
            attrIcon.SetActive(false);
        }
        
        public void ShowFrame()
        {
            bg.SetActive(true);
            frame.SetActive(true);
        }
        
        public void HideFrame()
        {
            bg.SetActive(false);
            frame.SetActive(false);
        }
        
        public void ShowEXPBonus()
        {
            expBonus.SetActive(true);
        }

        public void HideEXPBonus()
        {
            expBonus.SetActive(false);
        }

        /// <summary>
        /// 進化素材選択用のセットデータ
        /// </summary>
        /// <param name="itemVO"></param>
        /// <param name="icon"></param>
        /// <param name="onClick"></param>
        public void SetEvolveItem(Core.VO.ItemVO itemVO, Sprite icon, bool showNum, UnityAction<ItemCellView> onClick = null)
        {
            this.itemVO = itemVO;

            // 個別の設定
            this.icon.sprite = icon;
            // Unlike SetData, this leaves the background, frame and attribute icon as they were.
            // It shows the icon explicitly, since HideInfo may have hidden it.
            this.icon.SetActive(true);

            ShowInfo(showNum);

            if (onClick != null)
            {
                // コールバックがあったらコールバック
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => onClick(this));
                // When a callback is given, the mask stops catching raycasts, so taps reach the
                // button even while the mask is shown.
                unSelectableMask.raycastTarget = false;
            }
            else
            {
                button.onClick.RemoveAllListeners();
            }
        }

        public void ShowIcon()
        {
            icon.SetActive(true);
        }

        public void SetNotActivateClickEvent()
        {
            unSelectableMask.raycastTarget = false;
        }

        /// <summary>
        /// Only the icon stays visible; the name group, EXP bonus and mask keep their state.
        /// </summary>
        public void SetGeneratableItem(Sprite icon)
        {
            this.icon.sprite = icon;
            this.icon.SetActive(true);
            bg.SetActive(false);
            frame.SetActive(false);
            attrIcon.SetActive(false);
            num.SetActive(false);
            focusFrame.SetActive(false);
        }

        /// <summary>
        /// The background, name group and EXP bonus are left as they were.
        /// </summary>
        public void HideInfo()
        {
            frame.SetActive(false);
            attrIcon.SetActive(false);
            icon.SetActive(false);
            num.SetActive(false);
            focusFrame.SetActive(false);
        }
    }
}
