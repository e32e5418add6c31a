/*
 * Shows the unit list as an 8-column grid whose filter, sort and order settings live in
 * App.core.unitComposeUnitListConditionInfo, so they carry over from one Init to the next. The
 * filter, sort and order views report a new condition through callbacks. Each callback stores the
 * condition globally and then rebuilds the grid through UpdateList. A tapped cell plays a sound,
 * is remembered for UnSelect, and its UnitVO goes to the caller's callback. Init must run first,
 * because it sets up the grid, the dialogs, the scene and the callback that the other methods use.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Unit
{
    public class UnitListUnitsView : BaseScript
    {
        [SerializeField] private Button filterButton;
        [SerializeField] private Button sortButton;
        [SerializeField] private Image sortButtonLabel;
        [SerializeField] private UnitListOrderView listOrderView;
        [SerializeField] private UnitListFilterDialogView listFiterDialogView;
        [SerializeField] private UnitListSortDialogView listSortDialogView;

        /// <summary>
        /// Looked up with GetComponent on every access, so a UnitListParentView must sit on the
        /// same GameObject.
        /// </summary>
        private UnitListParentView listParentView
        {
            get { return GetComponent<UnitListParentView>(); }
        }

        private const int ColNum = 8;
        private UnitScene scene;
        private UnityAction<UnitVO> onClickCallBack;

        /// <summary>
        /// Set when a cell is tapped and cleared by UnSelect or Init, so UnFocus only ever reaches
        /// the last tapped cell.
        /// </summary>
        private UnitCellView selectedUnitCellView;

        public void Init(UnitsResVO vo, UnitScene scene, SceneAssets assets, UnityAction<UnitVO> onClickCallBack)
        {
            // A default condition sorted by level is built only when none is stored yet; otherwise
            // earlier choices are kept.
            if (App.core.unitComposeUnitListConditionInfo == null)
            {
                App.core.unitComposeUnitListConditionInfo = new UnitListConditionInfo();
                var info = new UnitListConditionInfo();
                info.sortType = SortType.Level;
                App.core.unitComposeUnitListConditionInfo = info;
            }

            selectedUnitCellView = null;
            // The grid calls back into this view to decorate each new cell and to handle taps and
            // long taps.
            listParentView.Init(vo.units, ColNum, assets, OnInitListUnit, OnClickListUnit, OnLongTapListUnit);

            listParentView.ShowUnitName();

            listFiterDialogView.Init(OnSelectUnitFilter, App.core.unitComposeUnitListConditionInfo);
            filterButton.SetListener(listFiterDialogView.Show);

            listSortDialogView.Init(OnSelectUnitSort, App.core.unitComposeUnitListConditionInfo);
            sortButton.SetListener(listSortDialogView.Show);
            // Runs after the sort dialog's Init, so the label matches the stored sort type from
            // the start.
            UpdateSortButtonLabel();

            listOrderView.Init(OnSelectUnitOrder, App.core.unitComposeUnitListConditionInfo);
            this.scene = scene;
            this.onClickCallBack = onClickCallBack;
        }

        public void UpdateUnitVOs(List<UnitVO> unitVOs)
        {
            listParentView.UpdateUnitVOs(unitVOs);
        }

        public void UpdateDeckVO(DeckVO deck)
        {
            listParentView.SetDeckVO(deck);
        }

        public List<UnitVO> GetOrderedUnitVOs()
        {
            return listParentView.GetOrderedUnitVOs();
        }

        public void UnSelect()
        {
            // With nothing selected, this only clears the field.
            if (selectedUnitCellView != null)
            {
                selectedUnitCellView.UnFocus();
            }

            selectedUnitCellView = null;
        }

        //「絞込み」「ソート」「合成進化において合成不可のユニットを表示するかどうか」ボタンを押下された時、UnitListParentViewに通知して、UnitListConditionInfoを反映 
        public void UpdateList()
        {
            // The grid is rebuilt from the stored condition with an empty exclusion list.
            var excludeUnitIdList = new List<int>();
            listParentView.Show(App.core.unitComposeUnitListConditionInfo, excludeUnitIdList, false);
        }

        private void OnInitListUnit(UnitCellView unitCellView)
        {
            // Cells are marked by deck status, main unit or sub unit; any other status leaves the
            // cell unmarked.
            switch (unitCellView.unitVO.deck_status)
            {
                case DeckStatus.MainUnit:
                    unitCellView.SetInDeck(true);
                    break;
                case DeckStatus.SubUnit:
                    unitCellView.SetInSubUnit(true);
                    break;
                default:
                    break;
            }
        }

        private void OnClickListUnit(UnitCellView unitCellView)
        {
            scene.cri.Play(1);
            // The selection is recorded before the callback runs, so the caller can call UnSelect
            // from inside it.
            selectedUnitCellView = unitCellView;
            onClickCallBack.Invoke(unitCellView.unitVO);
        }

        private void OnLongTapListUnit(UnitCellView unitCellView)
        {
        }

        private void UpdateSortButtonLabel()
        {
            // The sprite is chosen by the stored sortType from the sort dialog's label set, and
            // SetNativeSize resizes the image to that sprite.
            sortButtonLabel.sprite = listSortDialogView.sortButtonLabels.GetLabelAsset(App.core.unitComposeUnitListConditionInfo.sortType);
            sortButtonLabel.SetNativeSize();
        }

        private void OnSelectUnitFilter(UnitListConditionInfo conditionInfo)
        {
            // The filter, sort and order handlers all replace the global condition before
            // rebuilding; only the sort handler also refreshes the button label.
            App.core.unitComposeUnitListConditionInfo = conditionInfo;
            UpdateList();
        }

        private void OnSelectUnitSort(UnitListConditionInfo conditionInfo)
        {
            App.core.unitComposeUnitListConditionInfo = conditionInfo;
            UpdateSortButtonLabel();
            UpdateList();
        }

        private void OnSelectUnitOrder(UnitListConditionInfo conditionInfo)
        {
            App.core.unitComposeUnitListConditionInfo = conditionInfo;
            UpdateList();
        }
    }
}
