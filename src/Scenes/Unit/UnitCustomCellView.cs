/*
 * Defines the views and sprite lookups for a unit's customisation cells. UnitCustomButtonView
 * holds a UnitCustomMasterVO set by SetVO and provides the shared display steps: a plate for an
 * unmet condition, a frame colour, an enabled or disabled background, and animated focus.
 * UnitCustomCellView adds branch line images and click callbacks, and takes its icons from a
 * UnitCustomCellAssets component on the same object. UnitCustomSpecialButtonAssets maps three
 * custom types to their own icons. SetVO must run before InitButton or SetData, since both read
 * customVO.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Scenes.Unit
{
    public class UnitCustomButtonView : BaseScript 
    {
        [SerializeField] protected Image bg;
        [SerializeField] protected Image disableBg;
        [SerializeField] protected Image frame;
        [SerializeField] protected Image focusFrame;
        [SerializeField] protected Button button;
        [SerializeField] Image plate;
        [SerializeField] Image plateLabel;
        [SerializeField] Sprite cannotCustomImage;
        [SerializeField] Sprite shortUnitLevelImage;
        /// <summary>
        /// Set by SetVO. The plate, frame, branch and icon methods all read it.
        /// </summary>
        [HideInInspector] public UnitCustomMasterVO customVO;

        public void SetVO(UnitCustomMasterVO vo)
        {
            customVO = vo;
        }

        /// <summary>
        /// Does nothing in the base class. UnitCustomCellView overrides it with its setup.
        /// </summary>
        public virtual void InitButton()
        {

        }

        /// <summary>
        /// A unit-level shortfall and the Other condition each show the plate with their own label
        /// sprite. Any other condition type hides the plate.
        /// </summary>
        protected void SetPlate()
        {
            switch (customVO.unsutisfied_condition_type)
            {
                case ConditionType.UnitLevel:
                    plate.SetActive(true);
                    plateLabel.sprite = shortUnitLevelImage;
                    break;
                case ConditionType.Other:
                    plate.SetActive(true);
                    plateLabel.sprite = cannotCustomImage;
                    break;
                default:
                    plate.SetActive(false);
                    break;
            }
        }

        protected virtual void SetFrameColor()
        {
            // The frame colour depends only on show_custom.
            frame.color = customVO.show_custom ? 0xFFFFFFFFu.ToColor() : 0x7C7C7CFFu.ToColor();
        }

        /// <summary>
        /// Exactly one of the two backgrounds is visible at a time.
        /// </summary>
        public void Activate(bool activate)
        {
            bg.SetActive(activate);
            disableBg.SetActive(!activate);
        }

        /// <summary>
        /// Plays the Default state only while the focus frame is active and enabled; otherwise
        /// nothing changes.
        /// </summary>
        public void Default()
        {
            if(focusFrame.isActiveAndEnabled)
            {
                this.GetComponent<Animator>().Play("Default", 0, 0);
            }
        }

        public void Focus()
        {
            // The frame is activated first so that the check below can pass and the Focus state
            // plays.
            focusFrame.SetActive(true);
            if (focusFrame.isActiveAndEnabled)
            {
                this.GetComponent<Animator>().Play("Focus", 0, 0);
            }
        }

        public void UnFocus()
        {
            // Default plays before the frame is deactivated, while the check can still pass.
            if (focusFrame.isActiveAndEnabled)
            {
                this.GetComponent<Animator>().Play("Default", 0, 0);
            }
            focusFrame.SetActive(false);
        }
    }

    public class UnitCustomCellAssets : BaseScript
    {
        [SerializeField] List<Sprite> customIcons;
        [SerializeField] List<Sprite> customDisableIcons;
        [SerializeField] Sprite customOtherIcon;
        [SerializeField] Sprite customOtherDisableIcon;

        /// <summary>
        /// Icons are indexed by the enum value, so customIcons needs an entry at each non-Other
        /// value. Other uses its own sprite.
        /// </summary>
        public Sprite GetIcon(CustomType customType)
        {
            if (customType == CustomType.Other)
            {
                return customOtherIcon;
            }
            return customIcons[(int)customType];
        }

        public Sprite GetDisableIcon(CustomType customType)
        {
            if (customType == CustomType.Other)
            {
                return customOtherDisableIcon;
            }
            return customDisableIcons[(int)customType];
        }
    }

    public class UnitCustomCellView : UnitCustomButtonView
    {
        [SerializeField] List<Image> branches;

        /// <summary>
        /// All three callbacks are replaced on every SetData call.
        /// </summary>
        public UnityAction<UnitCustomCellView> onInit;
        public UnityAction<UnitCustomCellView> onClick;
        public UnityAction<UnitCustomCellView> onLongTap;

        UnitCustomCellAssets iconAssets {
            get {
                return GetComponent<UnitCustomCellAssets>();
            }
        }

        /// <summary>
        /// The background starts disabled, and only has_custom switches it on. A custom that is
        /// shown but not owned gets focus, while owned or hidden ones lose it. Example: show_custom
        /// true with has_custom false gives a disabled background plus focus. has_custom true gives
        /// an enabled background without focus.
        /// </summary>
        public override void InitButton()
        {
            SetFrameColor();
            SetPlate();
            ShowBranchImage(customVO.line_type);

            if (customVO.show_custom && !customVO.has_custom)
            {
                Activate(false);
                Focus();
            }
            else
            {
                Activate(false);
                UnFocus();
            }

            if (customVO.has_custom)
            {
                Activate(true);
            }
        }

        /// <summary>
        /// Sets the background sprites from the custom type, then rewires the button. With no click
        /// callback, all click listeners are removed. onInit runs last, once the cell is fully set
        /// up.
        /// </summary>
        public void SetData(UnityAction<UnitCustomCellView> onInit = null, UnityAction<UnitCustomCellView> onClick = null, UnityAction<UnitCustomCellView> onLongTap = null)
        {
            bg.sprite = iconAssets.GetIcon(customVO.custom_type);
            disableBg.sprite = iconAssets.GetDisableIcon(customVO.custom_type);
            ShowBranchImage(customVO.line_type);
            this.onInit = onInit;
            this.onClick = onClick;
            this.onLongTap = onLongTap;

            if (this.onClick != null)
            {
                button.onClick.RemoveAllListeners();
                // The lambda captures the onClick parameter, which holds the same delegate as the
                // field set above.
                button.onClick.AddListener(() => onClick(this));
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

        /// <summary>
        /// Branch images are indexed by the enum value minus one, so a value of 2 shows
        /// branches[1], and None shows nothing. The branch colour follows has_custom, while the
        /// frame follows show_custom.
        /// </summary>
        void ShowBranchImage(CustomBranchType branchType)
        {
            branches.ForEach(branch =>
            {
                branch.SetActive(false);
            });

            if (branchType != CustomBranchType.None)
            {
                branches[(int)branchType - 1].SetActive(true);
                branches[(int)branchType - 1].color = customVO.has_custom ? 0xFFFFFFFFu.ToColor() : 0x7C7C7CFFu.ToColor();
            }
        }

        protected override void SetFrameColor()
        {
            frame.color = customVO.show_custom ? 0xFFFFFFFFu.ToColor() : 0x7C7C7CFFu.ToColor();
        }
    }

    public class UnitCustomSpecialButtonAssets : BaseScript
    {
        [SerializeField] Sprite gogyoIcon;
        [SerializeField] Sprite gogyoDisableIcon;
        [SerializeField] Sprite skillIcon;
        [SerializeField] Sprite skillDisableIcon;
        [SerializeField] Sprite hassyoIcon;
        [SerializeField] Sprite hassyoDisableIcon;

        /// <summary>
        /// Only Avatar, BattleSkill and Hassyo have icons; any other type returns null.
        /// GetDisableIcon follows the same mapping.
        /// </summary>
        public Sprite GetIcon(CustomType customType)
        {
            switch (customType)
            {
                case CustomType.Avatar:
                    return gogyoIcon;
                case CustomType.BattleSkill:
                    return skillIcon;
                case CustomType.Hassyo:
                    return hassyoIcon;
                default:
                    return null;
            }
        }

        public Sprite GetDisableIcon(CustomType customType)
        {
            switch (customType)
            {
                case CustomType.Avatar:
                    return gogyoDisableIcon;
                case CustomType.BattleSkill:
                    return skillDisableIcon;
                case CustomType.Hassyo:
                    return hassyoDisableIcon;
                default:
                    return null;
            }
        }
    }
}
