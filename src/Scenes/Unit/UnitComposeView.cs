/*
 * Coordinates the unit compose screen: a status panel, the item list, the quantity dialog, a
 * confirm dialog and the result dialog. Init hands each child its callbacks. The quantity dialog
 * opens the confirm dialog, the confirm dialog triggers the server call in OnClickComposeButton,
 * and the result dialog returns either to the unit list or to another round. Server calls show a
 * loading overlay, and failures go to BaseScene.ShowError.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.VO;

namespace Scenes.Unit
{
    public class UnitComposeView : BaseScript
    {
        [SerializeField] UnitDetailStatusView statusView;
        [SerializeField] GameObject itemsGO;
        [SerializeField] UnitComposeItemsView itemsView;
        [SerializeField] UnitComposePutItemDialogView putItemView;
        [SerializeField] UnitComposeConfirmDialogView confirmDialogView;
        [SerializeField] UnitComposeResultDialogView resultDialogView;

        UnitScene unitScene;
        UnitVO unitVO;

        SceneAssets assets;

        /// <summary>
        /// InitVO runs last, so the item list is filled after itemsView.Init.
        /// </summary>
        public void Init(UnitScene unitScene, UnitShowComposeResVO vo, SceneAssets assets)
        {
            this.unitScene = unitScene;
            this.unitVO = vo.unit;

            this.assets = assets;

            statusView.Init(unitVO);
            putItemView.Init(vo, assets, OnClickShowConfirmButton, unitScene.unitExpEnhancements);
            itemsView.Init(this.unitVO, unitScene, assets);
            confirmDialogView.Init(unitVO, OnClickComposeButton);
            resultDialogView.Init(OnClickAnotherUnitButton, OnClickAgainButton, unitScene, assets);
            InitVO(vo);
        }

        public void InitVO(UnitShowComposeResVO vo)
        {
            itemsView.SetItemVOs(vo.compose_items);
            itemsView.UnSelect();
            itemsView.UpdateList();
        }

        public void ShowItemView()
        {
            itemsGO.SetActive(true);
        }

        public void HideItemView()
        {
            itemsGO.SetActive(false);
        }

        public void HideContentsWindow()
        {
            putItemView.Hide();
            confirmDialogView.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public void OnClickShowConfirmButton()
        {
            // Uses the item selected in the list, together with the count and projected level from
            // the quantity dialog.
            confirmDialogView.Show(assets.Find<Sprite>(itemsView.selectedItemVO.icon_path), putItemView.GetNum, putItemView.currentLevel);
        }

        void OnClickComposeButton()
        {
            var itemVO = itemsView.selectedItemVO;
            var num = putItemView.GetNum;
            // Swiping between units is turned off for the request and the result.
            // OnClickAgainButton turns it back on after its refresh succeeds.
            unitScene.canSwipe = false;
            App.layer.modal.ShowLoading(1.4f);
            App.proxy.unit.AddExp(unitVO.id, itemVO.id, num).Done(unitComposeResVO =>
            {
                App.layer.modal.HideLoading();
                App.layer.menu.HideMenuButton();
                putItemView.Hide();
                // unitVO still holds the unit from before the compose, which the result dialog
                // uses as the "before" state.
                resultDialogView.Show(unitVO, unitComposeResVO);
            }).Catch(BaseScene.ShowError);
        }

        void OnClickAnotherUnitButton()
        {
            // Clears the loaded item and projected experience before returning to the unit list.
            putItemView.Reset();
            putItemView.Hide();
            unitScene.UpdateAllUnitVOs(UnitScene.StateType.Units);
        }

        void OnClickAgainButton()
        {
            App.layer.modal.ShowLoading(1.4f);
            // Fetches fresh compose data for the same unit. It then updates the scene, the stored
            // responses and each child view, so the next round starts from the new level and the
            // remaining items.
            App.proxy.unit.ShowCompose(unitVO.id).Done(vo =>
            {
                App.layer.modal.HideLoading();
                unitScene.UpdateSelectUnitVO(vo.unit);
                unitScene.UpdateAllUnitVOs(UnitScene.StateType.None);

                // The stored evolve and compose responses are dropped because the unit has
                // changed.
                App.core.unitShowEvolveResVOs = null;
                App.core.unitShowComposeResVOs = null;

                unitVO = vo.unit;
                statusView.Init(unitVO);
                confirmDialogView.UpdateUnitVO(unitVO);

                List<ItemVO> itemVOs = vo.compose_items;
                itemsView.UpdateItemVOs(itemVOs);
                itemsView.UpdateList();

                putItemView.Hide();
                putItemView.UpdateUnitVO(unitVO);

                unitScene.canSwipe = true;
            }).Catch(BaseScene.ShowError);
        }

        public static readonly string maxErrorMsg = "最大レベルのためこれ以上強化でません。";
    }
}
