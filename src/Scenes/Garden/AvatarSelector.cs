/*
 * Runs the avatar picker for one garden unit. Show fills the table with the unit's available
 * avatars, six per row, and opens a preview. Each click focuses that slot and starts the preview
 * coroutine. OnDecide saves the pick through the unit proxy; once the save completes, it assigns
 * the avatar to the unit, calls the change callback and hides. Hide drops the pending pick.
 */
using Core.VO;
using System;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Core;

namespace Scenes.Garden
{
    public class AvatarSelector : BaseScript
    {
        #region 変数

        [SerializeField]
        private AvatarListParentView _scrollView;

        [SerializeField]
        private GardenAvatarPreview _preview;

        private AvatarSelectItem _selectedItem;

        private Action<GardenUnitVO> _onChange;
        #endregion

        #region 公開メソッド

        public virtual void Show(GardenUnitVO unitVO, GardenAssets assets, Action<GardenUnitVO> onChange)
        {
            _onChange = onChange;
            ShowScrollView(unitVO, assets);
            gameObject.SetActive(true);

            _preview.Show(unitVO, assets.sceneAssets);
        }

        private void ShowScrollView(GardenUnitVO unitVO, GardenAssets assets)
        {
            _scrollView.Init(unitVO, unitVO.available_avatars, 6, assets, OnSelect);
            _scrollView.Show();
        }

        protected virtual void OnSelect(AvatarSelectItem selectedItem)
        {
            _scrollView.Focus(selectedItem);
            _selectedItem = selectedItem;
            StartCoroutine(_preview.ApplyAvatarPreview(selectedItem.unitVO, selectedItem.avatarVO));
        }

        public void OnDecide()
        {
            // With nothing picked, deciding just closes the picker without sending a request.
            if (_selectedItem == null)
            {
                Hide();
                return;
            }

            var unit = _selectedItem.unitVO;
            var vo = _selectedItem.avatarVO;
            var id = unit.id;
            var code = vo.code;
            var isDefault = vo.default_flg;
            // The loading modal is hidden only inside the Done callback below.
            App.layer.modal.ShowLoading(1.4f);
            App.proxy.unit.UpdateGardenAvatar(id, code, isDefault)
                .Done(gardenAvatarVO =>
                {
                    // The local unit is changed only after the reply arrives, so onChange receives
                    // the unit with its new avatar.
                    unit.avatar = vo;

                    if (_onChange != null)
                    {
                        _onChange(unit);
                    }

                    App.layer.modal.HideLoading();
                    Hide();
                });
        }

        public void Hide()
        {
            _selectedItem = null;
            _preview.Hide();
            gameObject.SetActive(false);
        }
        #endregion
    }
}
