/*
 * Renders one unit slot in a unit list. SetData fills the sprites and name from a UnitVO through
 * the sibling UnitIconAssets component, scales the badges against the cell's own scale, and picks
 * which number, level label and rarity marks to show for the sort type. It also rewires the
 * button. Clear blanks the same fields for an empty slot. Activate tints the cell and toggles its
 * disable overlay, while the deck, name and focus methods toggle overlays and play the Animator
 * states Default, Focus and Put. The list row calls SetData first and then the focus, deck and
 * name methods on the same cell.
 */
using UnityEngine;
using Shared;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Core;

namespace Scenes.Unit
{
    public class UnitCellView : BaseScript
    {
        [SerializeField] Image faceIcon = null;
        [SerializeField] Image frame = null;
        [SerializeField] Image bg = null;
        [SerializeField] Image weaponAttrIcon = null;
        [SerializeField] Image levelLabel = null;
        [SerializeField] Shared.Number sortValue = null;
        /// <summary>
        /// One image per rarity step. ShowRarities indexes glows by the same position, so glows
        /// needs at least as many entries as rarities.
        /// </summary>
        [SerializeField] List<Image> rarities = null;
        /// <summary>
        /// Outline marks for rarity steps up to a unit's max_rarity_type; ShowInfo turns them on
        /// only under the Evolve sort.
        /// </summary>
        [SerializeField] List<Image> emptyRarities = null;
        [SerializeField] List<Image> glows = null;
        /// <summary>
        /// The active state of this frame decides whether Default, Focus and UnFocus drive the
        /// Animator at all.
        /// </summary>
        [SerializeField] Image focusFrame = null;
        [SerializeField] Button button = null;
        [SerializeField] Image disable = null;
        [SerializeField] Image nameBg = null;
        [SerializeField] Text unitName = null;
        [SerializeField] Image inDeck = null;
        [SerializeField] Image inSubUnit = null;
        [SerializeField] Text disableText = null;

        /// <summary>
        /// The unit currently shown, or null after Clear; ShowInfo and Put read it, and the row
        /// view reads it for its deck checks.
        /// </summary>
        [HideInInspector]
        public Core.VO.UnitVO unitVO;

        public UnityAction<UnitCellView> onInit;
        public UnityAction<UnitCellView> onClick;
        public UnityAction<UnitCellView> onLongTap;

        DescriptionTrigger _descriptionTrigger;

        /// <summary>
        /// Target scales for the attribute icon and the sort number. SetIconSize divides them by
        /// the cell's own scale, so their size in the parent's space does not change with the
        /// cell's scale.
        /// </summary>
        float defaultWeaponAttrIconScale = 0.56f;
        float defaultSortValueScale = 0.5f;

        /// <summary>
        /// Looked up with GetComponent on every access rather than cached, so UnitIconAssets must
        /// sit on the same GameObject as this view.
        /// </summary>
        UnitIconAssets iconAssets
        {
            get { return GetComponent<UnitIconAssets>(); }
        }

        /// <summary>
        /// Cached on first access. If the GameObject has no DescriptionTrigger, the field stays
        /// null and the lookup runs again next time, so callers check for null.
        /// </summary>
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
        /// Overwrites all per-unit state, so a pooled cell can be refilled without calling Clear
        /// first. unitVO is assigned before ShowInfo reads it, and onInit runs last so it sees the
        /// finished cell after Activate(true).
        /// </summary>
        public void SetData(Core.VO.UnitVO unitVO, Sprite faceIcon, SortType sortType, UnityAction<UnitCellView> onInit = null, UnityAction<UnitCellView> onClick = null, UnityAction<UnitCellView> onLongTap = null)
        {
            this.unitVO = unitVO;
            this.faceIcon.sprite = faceIcon;
            this.onInit = onInit;
            this.onClick = onClick;
            this.onLongTap = onLongTap;

            weaponAttrIcon.sprite = iconAssets.GetWeaponAttrIcon(unitVO.attribute_type, unitVO.weapon_type);
            unitName.text = unitVO.name;
            frame.sprite = iconAssets.GetFrame(unitVO.rarity_type);
            bg.sprite = iconAssets.GetBg(unitVO.rarity_type);
            SetIconSize();

            ShowInfo(sortType);
            // Listeners are removed before the new one is added, so a reused cell does not also
            // call handlers from an earlier SetData. With no onClick the button is left with no
            // listener.
            if (onClick != null)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    onClick(this);
                });
            }
            else
            {
                button.onClick.RemoveAllListeners();
            }

            // Resets any disabled look left from an earlier use of this cell, so a disabled look
            // has to be applied after this call.
            Activate(true);

            if (onInit != null)
            {
                onInit(this);
            }
        }

        /// <summary>
        /// Blanks the cell for an empty slot. With unitVO null, ShowInfo takes the null branch of
        /// the None case. The activation tint, focus frame and deck markers are left as they were.
        /// </summary>
        public void Clear()
        {
            unitVO = null;
            faceIcon.sprite = null;
            unitName.text = string.Empty;
            frame.sprite = null;
            bg.sprite = null;
            weaponAttrIcon.sprite = null;
            ShowInfo(SortType.None);
            button.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// The overlay is shown when activate is false; disableText is optional and used only when
        /// assigned. The sort number's digit images are found by child name Number1 to Number4 on
        /// every call. Those digits, the frame, the attribute icon, the level label and each rarity
        /// image get one of two tint constants, while glows and empty rarity marks keep their
        /// color.
        /// </summary>
        public void Activate(bool activate, string disableMsg = "")
        {
            disable.SetActive(!activate);
            if (disableText != null)
            {
                disableText.text = disableMsg;
                disableText.SetActive(!activate);
            }
            var images = new List<Image>() { frame, weaponAttrIcon, levelLabel, sortValue.FindDeep<Image>("Number1"), sortValue.FindDeep<Image>("Number2"), sortValue.FindDeep<Image>("Number3"), sortValue.FindDeep<Image>("Number4") };
            foreach (var r in rarities)
            {
                images.Add(r);
            }
            foreach (var i in images)
            {
                i.color = activate ? uint.MaxValue.ToColor() : 0x7C7C7CFFu.ToColor();
            }
        }

        /// <summary>
        /// Offsets the cell's own x scale so the badges land at their default scales in the
        /// parent's space. For example, with the cell at 0.8 the attribute icon gets 0.56 / 0.8 =
        /// 0.7, and 0.8 × 0.7 gives back 0.56. Only x is read, and it sets both x and y of each
        /// badge.
        /// </summary>
        void SetIconSize()
        {
            var scale = GetComponent<RectTransform>().localScale.x;

            // 属性アイコン
            var weaponAttrIconValue = defaultWeaponAttrIconScale / scale;
            weaponAttrIcon.GetComponent<RectTransform>().localScale = new Vector3(weaponAttrIconValue, weaponAttrIconValue);

            // ソート数値
            var sortValueValue = defaultSortValueScale / scale;
            sortValue.GetComponent<RectTransform>().localScale = new Vector3(sortValueValue, sortValueValue);
        }

        /// <summary>
        /// Chooses what the cell shows for each sort. The number is the level under InDeck and the
        /// default case, total_hp under Hp and total_power under Power, and it is hidden otherwise.
        /// The level label appears only alongside a level number. Max-level units draw their number
        /// in the alternate color, except under InDeck, which uses its own fixed color. Only the
        /// None case checks unitVO for null; every other case reads it and so needs SetData to have
        /// run.
        /// </summary>
        void ShowInfo(SortType sortType)
        {
            var color = uint.MaxValue;
            if (unitVO != null && unitVO.IsMaxLevel)
            {
                color = 0xB3FE3EFF;
            }

            // Empty rarity marks are hidden first so that only the Evolve case turns them back on;
            // otherwise marks from an earlier Evolve render would stay visible.
            HideEmptyRarity();

            switch (sortType)
            {
                case SortType.None:
                    if (unitVO != null)
                    {
                        ShowSortValue(false, 0, color);
                        ShowLevelLabel(false);
                        ShowRarities(unitVO.rarity_type);
                    }
                    else
                    {
                        ShowSortValue(false, 0, color);
                        ShowLevelLabel(false);
                        ShowRarities(RarityType.None);
                    }
                    break;

                case SortType.InDeck:
                    ShowSortValue(true, unitVO.level, 0xFEBC57FF);
                    ShowLevelLabel(true);
                    ShowRarities(unitVO.rarity_type);
                    break;

                case SortType.Hp:
                    ShowSortValue(true, unitVO.total_hp, color);
                    ShowLevelLabel(false);
                    ShowRarities(unitVO.rarity_type);
                    break;

                case SortType.Power:
                    ShowSortValue(true, unitVO.total_power, color);
                    ShowLevelLabel(false);
                    ShowRarities(unitVO.rarity_type);
                    break;

                case SortType.Code:
                    ShowSortValue(false, unitVO.total_power, color);
                    ShowLevelLabel(false);
                    ShowRarities(unitVO.rarity_type);
                    break;

                case SortType.Evolve:
                    ShowSortValue(false, 0, color);
                    ShowLevelLabel(false);
                    ShowRarities(unitVO.rarity_type);
                    ShowEmptyRarity(unitVO.max_rarity_type);
                    break;

                default:
                    ShowSortValue(true, unitVO.level, color);
                    ShowLevelLabel(true);
                    ShowRarities(unitVO.rarity_type);
                    break;
            }
        }

        /// <summary>
        /// When activate is false, sortValue is only hidden, so value and color are ignored.
        /// </summary>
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
        /// Shows the first N rarity and glow images, where N is the rarity's integer value. For a
        /// value of 3, indices 0 to 2 are on and the rest are off; a value at or above the list
        /// length turns them all on.
        /// </summary>
        void ShowRarities(RarityType rarityType)
        {
            for (var i = 0; i < rarities.Count; i++)
            {
                if ((int)rarityType > i)
                {
                    rarities[i].SetActive(true);
                    glows[i].SetActive(true);
                }
                else
                {
                    rarities[i].SetActive(false);
                    glows[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Same first-N rule as ShowRarities, applied to the empty marks with the unit's maximum
        /// rarity.
        /// </summary>
        void ShowEmptyRarity(RarityType maxRarityType)
        {
            for (var i = 0; i < emptyRarities.Count; i++)
            {
                emptyRarities[i].SetActive((int)maxRarityType > i);
            }
        }

        void HideEmptyRarity()
        {
            for (var i = 0; i < emptyRarities.Count; i++)
            {
                emptyRarities[i].SetActive(false);
            }
        }

        /// <summary>
        /// The deck and sub-unit markers exclude each other: each setter turns the other marker
        /// off.
        /// </summary>
        public void SetInDeck(bool enable)
        {
            inDeck.SetActive(enable);
            inSubUnit.SetActive(false);
        }

        public void SetInSubUnit(bool enable)
        {
            inDeck.SetActive(false);
            inSubUnit.SetActive(enable);
        }

        public void HideInDeck()
        {
            inDeck.SetActive(false);
            inSubUnit.SetActive(false);
        }

        /// <summary>
        /// Toggles only the name background; the name text itself is set in SetData.
        /// </summary>
        public void SetUnitName(bool enable)
        {
            nameBg.SetActive(enable);
        }

        /// <summary>
        /// Plays Default only while the focus frame is active in the hierarchy and enabled;
        /// otherwise the call does nothing.
        /// </summary>
        public void Default()
        {
            if (focusFrame.isActiveAndEnabled)
                GetComponent<Animator>().Play("Default", 0, 0f);
        }

        /// <summary>
        /// The frame is activated first so that the isActiveAndEnabled check can pass and Focus
        /// plays from its start.
        /// </summary>
        public void Focus()
        {
            focusFrame.SetActive(true);
            if (focusFrame.isActiveAndEnabled)
                GetComponent<Animator>().Play("Focus", 0, 0f);
        }

        /// <summary>
        /// Plays Default before hiding the frame, because once the frame is inactive the check
        /// fails and the Animator would not be reset.
        /// </summary>
        public void UnFocus()
        {
            if (focusFrame.isActiveAndEnabled)
                GetComponent<Animator>().Play("Default", 0, 0f);
            focusFrame.SetActive(false);
        }

        /// <summary>
        /// Plays Put only for rarities whose integer value is above 2; null units and lower
        /// rarities play Default from its start.
        /// </summary>
        public void Put()
        {
            if (unitVO != null && (int)unitVO.rarity_type > 2)
            {
                GetComponent<Animator>().Play("Put", 0, 0f);
            }
            else
            {
                GetComponent<Animator>().Play("Default", 0, 0f);
            }
        }
    }
}
