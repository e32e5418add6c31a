/*
 * Drives one weapon icon cell. SetData copies a WeaponVO's sprites, name and enhance rank into the
 * serialized UI parts, then ShowInfo chooses which of the sort number, level label, rarity marks
 * and evolve marks appear for the active sort type. Clear empties the cell for reuse and leaves
 * only the None layout. The owner calls Activate, the Show/Hide pairs and the Focus, UnFocus and
 * Put animations separately after SetData, to layer selection, lock, equip and focus state on top.
 * The weaponVO field is shared by all of these and is read again by Put and ShowInfo.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Shared;

namespace Scenes.Weapon
{
    public class WeaponCellView : BaseScript
    {
        [SerializeField] Image bg;
        [SerializeField] Image icon;
        [SerializeField] Text weaponName;
        [SerializeField] GameObject nameGroup;

        [SerializeField] Image attr;
        [SerializeField] Image frame;
        [SerializeField] Image levelLabel;
        [SerializeField] Number sortValue;
        [SerializeField] List<Image> rarities;
        [SerializeField] List<Image> evolves;
        [SerializeField] Image focusFrame;
        [SerializeField] Image selectedNumber;
        [SerializeField] Image equiped;
        [SerializeField] Image locked;
        [SerializeField] Image canEvolve;
        [SerializeField] Text enhanceRank;
        [SerializeField] GameObject enhanceGroup;

        /// <summary>
        /// Target scale of the sort number, which SetIconSize keeps apart from the cell's own
        /// scale.
        /// </summary>
        float defaultSortValueScale = 0.5f;

        [SerializeField] Button button;
        [SerializeField] Image unselectable;
        [SerializeField] Text disableText;

        /// <summary>
        /// SetData sets this and Clear nulls it; ShowInfo and Put test it for null.
        /// </summary>
        [HideInInspector] public WeaponVO weaponVO;
        public UnityAction<WeaponCellView> onClick;
        public UnityAction<WeaponCellView> onLongTap;

        /// <summary>
        /// Cached on the first read of descriptionTrigger. While GetComponent finds nothing, it
        /// stays null and the lookup repeats on the next read.
        /// </summary>
        DescriptionTrigger _descriptionTrigger;
        public DescriptionTrigger descriptionTrigger
        {
            get
            {
                if (_descriptionTrigger == null)
                {
                    _descriptionTrigger = GetComponent<DescriptionTrigger>();
                }
                return _descriptionTrigger;
            }
        }

        /// <summary>
        /// Looked up with GetComponent on every access rather than cached, so each SetData call
        /// does three lookups.
        /// </summary>
        WeaponIconAssets iconAssets
        {
            get { return GetComponent<WeaponIconAssets>(); }
        }

        /// <summary>
        /// Background, frame and type sprites come from WeaponIconAssets by rarity and weapon type,
        /// while the caller supplies the main icon. onInit runs last, after all data and listeners
        /// are in place, so it sees a fully set cell.
        /// </summary>
        public void SetData(
            WeaponVO weaponVO,
            Sprite icon,
            SortType sortType,
            int selectedId = 0,
            UnityAction<WeaponCellView> onInit = null,
            UnityAction<WeaponCellView> onClick = null,
            UnityAction<WeaponCellView> onLongTap = null)
        {
            this.weaponVO = weaponVO;
            bg.sprite = iconAssets.GetBg(weaponVO.rarity_type);
            weaponName.text = weaponVO.name;
            frame.sprite = iconAssets.GetFrameIcon(weaponVO.rarity_type);
            this.icon.sprite = icon;
            attr.sprite = iconAssets.GetWeaponIcon(weaponVO.weapon_type);
            enhanceRank.text = $"+{weaponVO.enhance_rank}";
            this.onClick = onClick;
            this.onLongTap = onLongTap;
            // Runs before ShowInfo so the sort number is rescaled before it may be shown.
            SetIconSize();
            ShowInfo(sortType);

            // With no click handler the old listeners are removed, so a reused cell does not fire
            // a handler left from its previous weapon.
            if (onClick != null)
            {
                button.SetListener(() => onClick(this));
            }
            else
            {
                button.onClick.RemoveAllListeners();
            }

            if (onInit != null)
            {
                onInit(this);
            }
        }

        public void Clear()
        {
            this.weaponVO = null;
            icon.sprite = null;
            ShowInfo(SortType.None);
            button.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Passing false shows the unselectable overlay and, when a disableText is assigned, the
        /// disable message. It also recolors the frame, sort digits, rarity and evolve images with
        /// the second color constant. Passing true restores the first color and hides the overlay
        /// and message.
        /// </summary>
        public void Activate(bool activate, string disableMsg = "")
        {
            unselectable.SetActive(!activate);
            if (disableText)
            {
                disableText.text = disableMsg;
                disableText.SetActive(!activate);
            }

            // 画像リストの色を変える
            foreach (Image image in CreateImageList())
            {
                image.color = activate ? ColorExtensions.ToColor(0xffffffff) : ColorExtensions.ToColor(0x7c7c7cff);
            }
        }

        void SetIconSize()
        {
            // The divisor cancels the cell's horizontal scale. A cell at 0.8 gives 0.5 / 0.8 =
            // 0.625, so the product of the two stays 0.5. Only the x scale is read, and both x and
            // y are set from it.
            float ratio = this.GetComponent<RectTransform>().localScale.x;
            float scale = defaultSortValueScale / ratio;
            sortValue.GetComponent<RectTransform>().localScale = new Vector3(scale, scale);
        }

        List<Image> CreateImageList()
        {
            // The digit images are collected from sortValue's children at call time, so the list
            // follows whatever digits the Number currently holds.
            List<Image> imageList = new List<Image>() {frame};
            var childNumbers = sortValue.GetComponentsInChildren<Image>();
            imageList.AddRange(childNumbers);
            imageList.AddRange(rarities);
            imageList.AddRange(evolves);
            return imageList;
        }

        //アイテム選択時の演出
        public void ShowSelectedNumber(int number)
        {
            selectedNumber.gameObject.SetActive(true);
            // The number is written into a child object named Text, which FindDeep finds under the
            // badge.
            var numberText = selectedNumber.gameObject.FindDeep<Text>("Text");
            numberText.text = number.ToString();
        }

        public void HideSelectedNumber()
        {
            selectedNumber.gameObject.SetActive(false);
        }

        public void ShowLocked(bool activeted = false)
        {
            // Showing the lock badge also disables the cell unless activeted is true; HideLocked
            // always re-enables it.
            Activate(activeted);
            locked.gameObject.SetActive(true);
        }

        public void HideLocked()
        {
            Activate(true);
            locked.gameObject.SetActive(false);
        }

        public void ShowCanEvolve()
        {
            canEvolve.gameObject.SetActive(true);
        }

        public void HideCanEvolve()
        {
            canEvolve.gameObject.SetActive(false);
        }

        void ShowInfo(SortType sortType)
        {
            // The sort number starts in the first color constant. A weapon at max level gets the
            // other constant instead.
            uint color = (uint) 0xffffffff;
            if (weaponVO != null)
            {
                if (weaponVO.IsMaxLevel)
                {
                    color = (uint) 0xb3fe3eff;
                }
            }

            switch (sortType)
            {
                // The None layout is the only case that handles a null weaponVO, which Clear
                // needs; every other case reads weaponVO fields directly.
                case SortType.None:
                    if (weaponVO != null)
                    {
                        ShowSortValue(false, 0, color);
                        ShowLevelLabel(false);
                        ShowRarities(weaponVO.rarity_type);
                        WeaponUtil.ShowEvolves(evolves, 0, 0, 0);
                    }
                    else
                    {
                        ShowSortValue(false, 0, color);
                        ShowLevelLabel(false);
                        ShowRarities(0);
                        WeaponUtil.ShowEvolves(evolves, 0, 0, 0);
                    }

                    break;
                case SortType.Evolve:
                    // Evolve sort shows the level as the number, hides the rarity marks, and fills
                    // the evolve marks from the evolved and max evolve counts.
                    ShowSortValue(true, weaponVO.level, color);
                    ShowLevelLabel(true);
                    ShowRarities(0);
                    WeaponUtil.ShowEvolves(evolves, weaponVO.evolved_num, weaponVO.max_evolve_num, 0);
                    break;
                case SortType.Equip:
                    ShowSortValue(true, weaponVO.level, color);
                    ShowLevelLabel(true);
                    ShowRarities(weaponVO.rarity_type);
                    WeaponUtil.ShowEvolves(evolves, 0, 0, 0);
                    break;
                case SortType.Hp:
                    ShowSortValue(true, weaponVO.hp ,color);
                    ShowLevelLabel(false);
                    ShowRarities(weaponVO.rarity_type);
                    WeaponUtil.ShowEvolves(evolves, 0, 0, 0);
                    break;
                case SortType.Power:
                    ShowSortValue(true, weaponVO.power, color);
                    ShowLevelLabel(false);
                    ShowRarities(weaponVO.rarity_type);
                    WeaponUtil.ShowEvolves(evolves, 0, 0, 0);
                    break;
                // Code sort hides the number and the evolve marks.
                case SortType.Code:
                    ShowSortValue(false, weaponVO.power, color);
                    ShowLevelLabel(false);
                    ShowRarities(weaponVO.rarity_type);
                    WeaponUtil.ShowEvolves(evolves, 0, 0, 0);
                    break;
                default:
                    // Level, Rarity, Id, Enhance and any other unlisted type show the level with
                    // its label and the rarity marks.
                    ShowSortValue(true, weaponVO.level, color);
                    ShowLevelLabel(true);
                    ShowRarities(weaponVO.rarity_type);
                    WeaponUtil.ShowEvolves(evolves, 0, 0, 0);
                    break;
            }
        }

        void ShowSortValue(bool activate, int value, uint color)
        {
            if (activate)
            {
                sortValue.SetActive(true);
                sortValue.SetNum(value, color);
            }
            else
            {
                sortValue.SetActive(false);
            }
        }

        void ShowLevelLabel(bool activate)
        {
            levelLabel.SetActive(activate);
        }

        /// <summary>
        /// Lights the first rarityType marks in list order and hides the rest, so rarityType 3 with
        /// five marks shows marks 0 to 2. Zero hides every mark, and a value above the count lights
        /// them all.
        /// </summary>
        void ShowRarities(int rarityType)
        {
            for (int i = 0; i < rarities.Count; i++)
            {
                if (rarityType > i)
                {
                    rarities[i].SetActive(true);
                }
                else
                {
                    rarities[i].SetActive(false);
                }
            }
        }

        public void ShowEquiped()
        {
            equiped.SetActive(true);
        }

        public void HideEquiped()
        {
            equiped.SetActive(false);
        }

        public void ShowName()
        {
            nameGroup.SetActive(true);
        }

        public void HideName()
        {
            nameGroup.SetActive(false);
        }

        public void ShowEnhanceRank()
        {
            enhanceGroup.SetActive(true);
        }

        public void HideEnhanceRank()
        {
            enhanceGroup.SetActive(false);
        }

        //選択時の演出

        public void Default()
        {
            //フォーカスフレームが点灯している時だけ
            if (focusFrame.isActiveAndEnabled)
            {
                // Restarts the Default state from time 0 on layer 0. It is skipped when the focus
                // frame is not active and enabled, so it only resets a cell showing focus.
                GetComponent<Animator>().Play("Default", 0, 0.0f);
            }
        }

        public void Focus()
        {
            // The frame is activated before the check, so the check passes unless a parent is
            // inactive or the Image component is disabled.
            focusFrame.SetActive(true);

            //フォーカスフレームが点灯している時だけ
            if (focusFrame.isActiveAndEnabled)
            {
                GetComponent<Animator>().Play("Focus", 0, 0.0f);
            }
        }

        public void UnFocus()
        {
            // Default is played before the frame is hidden, because once it is hidden the
            // isActiveAndEnabled check would fail and the animator would stay on Focus.
            if (focusFrame.isActiveAndEnabled)
            {
                GetComponent<Animator>().Play("Default", 0, 0.0f);
            }
            focusFrame.SetActive(false);
        }

        public void Put()
        {
            // Only weapons with rarity_type above 2, such as 3 or higher, play Put; lower rarities
            // and an empty cell fall back to Default.
            if (weaponVO != null && weaponVO.rarity_type > 2)
            {
                GetComponent<Animator>().Play("Put", 0, 0.0f);
            }
            else
            {
                GetComponent<Animator>().Play("Default", 0, 0.0f);
            }
        }
    }
}
