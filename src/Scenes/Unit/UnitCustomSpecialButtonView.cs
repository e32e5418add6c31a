/*
 * A special-custom button that takes its background sprites, chosen by custom_type, from a sibling
 * asset component. SetData sets the sprites, frame and plate, replaces the click listeners and
 * then runs onInit. InitButton sets focus and active state from the VO's flags.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.Unit
{
    public class UnitCustomSpecialButtonView : UnitCustomButtonView
    {
        public UnityAction<UnitCustomSpecialButtonView> onInit;
        public UnityAction<UnitCustomSpecialButtonView> onClick;
        public UnityAction<UnitCustomSpecialButtonView> onLongTap;

        /// <summary>
        /// Fetched with GetComponent on each access.
        /// </summary>
        private UnitCustomSpecialButtonAssets iconAssets => GetComponent<UnitCustomSpecialButtonAssets>();

        public override void InitButton()
        {
            SetFrameColor();
            SetPlate();

            // The result is that applied customs end unfocused and active, available unapplied
            // ones end focused and inactive, and all others end unfocused and inactive.
            if (customVO.can_custom && !customVO.has_custom)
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

        public void SetData(UnityAction<UnitCustomSpecialButtonView> onInit = null,
                            UnityAction<UnitCustomSpecialButtonView> onClick = null,
                            UnityAction<UnitCustomSpecialButtonView> onLongTap = null)
        {
            bg.sprite = iconAssets.GetIcon(customVO.custom_type);
            disableBg.sprite = iconAssets.GetDisableIcon(customVO.custom_type);
            SetFrameColor();
            SetPlate();

            this.onInit = onInit;
            this.onClick = onClick;
            this.onLongTap = onLongTap;

            if (this.onClick != null)
            {
                // Listeners are cleared first so that calling SetData again does not stack click
                // handlers.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => onClick(this));
            }
            else
            {
                button.onClick.RemoveAllListeners();
            }

            // onInit runs only after the sprites and listeners are in place.
            if (onInit != null)
            {
                onInit(this);
            }
        }

        protected override void SetFrameColor()
        {
            // The frame color depends only on show_custom.
            frame.color = customVO.show_custom ? 0xffffffff.ToColor() : 0xb4b4b4ff.ToColor();            
        }
    }
}
