/*
 * Shows one selectable avatar slot. SetData stores the unit and avatar, fills the icon and name,
 * sets the markers, and wires the button to pass this slot to the supplied handler. Focus and
 * UnFocus only toggle the focus frame; the avatar's selected flag is set by the parent view and
 * read back here when the slot is refilled.
 */
using System;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Garden
{
    public class AvatarSelectItem : BaseScript
    {
        #region 変数

        [SerializeField]
        private Button _button;

        [SerializeField]
        private Image _icon;

        [SerializeField]
        private Text _name;

        [SerializeField]
        private Image _nameBg;

        [SerializeField]
        private Image _disableImage;

        [SerializeField]
        private Image _currentIcon;

        [SerializeField]
        private Image _defaultIcon;

        [SerializeField]
        private Image _frame;

        [SerializeField]
        private Sprite _defaultAvatarFrame;

        [SerializeField]
        private Sprite _otherAvatarFrame;

        [SerializeField]
        private Image _focusFrame;

        public GardenUnitVO unitVO { get; private set; }

        public GardenAvatarVO avatarVO { get; private set; }

        private Action<AvatarSelectItem> _onClick;
        #endregion

        #region 公開メソッド
        public void SetData(GardenUnitVO unitVO, GardenAvatarVO vo, Sprite icon, Action<AvatarSelectItem> onClick)
        {
            this.unitVO = unitVO;
            avatarVO = vo;

            _onClick = onClick;
            _icon.sprite = icon;
            _name.text = vo.name;

            // The avatar counts as current only when its code matches the unit's avatar and it is
            // not the default one. The default avatar therefore never gets the disabled overlay or
            // the current icon.
            var isCurrent = unitVO.avatar.code == vo.code && !vo.default_flg;
            _disableImage.SetActive(isCurrent);
            _currentIcon.SetActive(isCurrent);
            _defaultIcon.SetActive(vo.default_flg);
            _nameBg.SetActive(!vo.default_flg);
            _frame.sprite = vo.default_flg ? _defaultAvatarFrame : _otherAvatarFrame;
            // Restores the focus frame from the stored flag, so a refilled slot shows whether its
            // avatar is the picked one.
            _focusFrame.SetActive(avatarVO.selected);

            _button.SetListener(OnClick);
        }

        public void Focus()
        {
            _focusFrame.SetActive(true);
        }

        public void UnFocus()
        {
            _focusFrame.SetActive(false);
        }
        #endregion

        #region 非公開メソッド
        private void OnClick()
        {
            if (_onClick != null)
            {
                _onClick(this);
            }
        }
        #endregion
    }
}
