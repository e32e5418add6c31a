/*
 * Lets the player pick the unit for one deck slot. Init runs once and wires the unit list and the
 * two preview panels. Show runs per opening and binds clicks and the decide button to that slot's
 * DeckUnitVO and deck. It also sets up the sort, filter and order dialogs, which share the
 * condition info kept on App.core. Clicking cells selects or deselects a candidate, previewing it
 * in afterPanel and deckPowerView. OnDecide writes the choice into the deck. Both paths return
 * through GoBackToDeckView, which fades this view out and shows the deck view again.
 */
using Core;
using Scenes.Unit;
using UnityEngine;
using System.Linq;
using Core.VO;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Scenes.Deck
{
    public class DeckUnitSelector : MonoBehaviour
    {
        [SerializeField]
        protected UnitListParentView unitView;

        [SerializeField]
        protected DeckUnitPanel beforePanel;

        [SerializeField]
        protected DeckUnitPanel afterPanel;

        [SerializeField]
        protected Button decideButton;

        [SerializeField]
        protected Button filterButton;

        [SerializeField]
        protected Button sortButton;

        [SerializeField]
        protected Image sortButtonLabel;

        [SerializeField]
        protected UnitListOrderView listOrderView;

        [SerializeField]
        protected UnitListFilterDialogView listFilterDialogView;

        [SerializeField]
        protected UnitListSortDialogView listSortDialogView;

        protected DeckPowerView deckPowerView;

        protected SceneAssets _sceneAssets;
        protected DeckView _deckView;
        protected DeckScene _deckScene;
        /// <summary>
        /// Invoked at the start of every OnClick, before any selection logic.
        /// </summary>
        System.Action _onClickCell;

        /// <summary>
        /// Unit currently in the slot being edited, null when the slot is empty. Its id goes in the
        /// ignore list passed to the unit list.
        /// </summary>
        protected UnitVO unitVO;

        /// <summary>
        /// The focused candidate cell. Null means nothing is chosen, and OnDecide then returns
        /// without changing the deck.
        /// </summary>
        protected UnitCellView selectedCellView;

        /// <summary>
        /// Notice shown when the clicked unit is already used as a sub unit in this deck.
        /// </summary>
        private const string warnMsg = "すでにサブ式姫として編成中の式姫は選択できません。";
        public void Init(DeckScene scene, DecksVO vo, DeckPowerView deckPowerView, System.Action onClickCell)
        {
            _sceneAssets = scene.sceneAssets;
            _deckView = scene.deckView;
            _deckScene = scene;
            _onClickCell = onClickCell;
            this.deckPowerView = deckPowerView;

            unitView.Init(vo.units, 5, _sceneAssets);
            unitView.SetDeckVO(vo.currentDeck);

            beforePanel.Init(_sceneAssets);
            afterPanel.Init(_sceneAssets);

        }


        /// <summary>
        /// Clears any previous selection. The lambdas capture deckUnitVO and currentDeck, so later
        /// clicks and the decide button act on this slot.
        /// </summary>
        public void Show(DeckUnitVO deckUnitVO, UnitVO unitVO, DeckVO currentDeck)
        {
            selectedCellView = null;

            unitView.SetDeckVO(currentDeck);
            unitView.onClick = cellView => OnClick(cellView, deckUnitVO, currentDeck);
            unitView.onInit = cellView => { ShowInDeckFlg(cellView, unitVO); UnFocus(cellView, unitVO); };
            decideButton.SetListener(() => OnDecide(deckUnitVO, currentDeck));

            this.unitVO = unitVO;

            // Created only once and kept on App.core with level sort, so sort, filter and order
            // choices persist across openings.
            if (App.core.deckEditUnitListConditionInfo == null)
            {
                App.core.deckEditUnitListConditionInfo = new UnitListConditionInfo();
                App.core.deckEditUnitListConditionInfo = new UnitListConditionInfo { sortType = SortType.Level };
            }

            listFilterDialogView.Init(OnSelectUnitSort, App.core.deckEditUnitListConditionInfo);
            filterButton.SetListener(listFilterDialogView.Show);

            listSortDialogView.Init(OnSelectUnitSort, App.core.deckEditUnitListConditionInfo);
            sortButton.SetListener(listSortDialogView.Show);
            UpdateSortButtonLabel();

            listOrderView.Init(OnSelectUnitOrder, App.core.deckEditUnitListConditionInfo);

            // The slot's own unit id goes in the ignore list, and the last argument tells the list
            // whether the slot is occupied. UpdateList repeats this.
            var ignoreIds = unitVO == null ? new List<int>() : new List<int>() { unitVO.id };
            unitView.Show(App.core.deckEditUnitListConditionInfo, ignoreIds, unitVO != null);

            var cellViews = unitView.GetComponentsInChildren<UnitCellView>();
            SetBeforePanel(cellViews, unitVO);

            deckPowerView.SetDeckPowers(currentDeck);
            deckPowerView.Show();

            afterPanel.SetEmpty();
        }


        /// <summary>
        /// Shows the slot's current unit in the before panel marked as in deck, or an empty slot
        /// when there is none.
        /// </summary>
        public virtual void SetBeforePanel(UnitCellView[] unitCellViews, UnitVO unitVO)
        {
            if (unitVO == null)
            {
                beforePanel.SetEmpty();
            }
            else
            {
                beforePanel.SetData(unitVO, true);
            }
        }

        /// <summary>
        /// Clears the in-deck marker only on the cell of the slot's own unit.
        /// </summary>
        protected void ShowInDeckFlg(UnitCellView unitCellView, UnitVO unitVO)
        {
            if (unitVO != null && unitCellView.unitVO.id == unitVO.id)
            {
                unitCellView.SetInDeck(false);
            }
        }

        /// <summary>
        /// When the slot holds a unit, its own cell is activated with false and every other cell
        /// with true. An empty slot leaves all cells untouched.
        /// </summary>
        protected void UnFocus(UnitCellView unitCellView, UnitVO unitVO)
        {

            if (unitVO != null)
            {
                unitCellView.Activate(unitCellView.unitVO.id != unitVO.id, "外す");
            }
        }

        /// <summary>
        /// Clicking the slot's own unit removes it from the deck and returns with a redraw. A unit
        /// used as any sub unit only raises a notice and keeps the selection. Clicking the selected
        /// cell again deselects it and clears both previews. Any other unit becomes the focused
        /// candidate, and its in-deck and sub-unit flags go to the after panel.
        /// </summary>
        public virtual void OnClick(UnitCellView cellView, DeckUnitVO deckUnitVO, DeckVO currentDeck)
        {
            if (_onClickCell != null)
            {
                _onClickCell();
            }
            if (cellView.unitVO.id == deckUnitVO.unit_id)
            {
                currentDeck.RemoveUnitById(deckUnitVO.unit_id);
                GoBackToDeckView(true);
            }
            else
            {
                var subUnit = currentDeck.deck_units.Any(u => u.sub_unit_id == cellView.unitVO.id);
                if (subUnit)
                {
                    App.layer.modal.ShowNoticeMessage(warnMsg);
                    return;
                }
                if (selectedCellView != null) selectedCellView.UnFocus();
                if (selectedCellView != null && selectedCellView.unitVO.id == cellView.unitVO.id)
                {
                    selectedCellView = null;
                    afterPanel.SetEmpty();
                    deckPowerView.ResetTmps();
                }
                else
                {
                    cellView.Focus();
                    selectedCellView = cellView;
                    var inDeck = currentDeck.deck_units.Any(u => u.unit_id == cellView.unitVO.id);
                    var inSubUnit = currentDeck.deck_units.Any(u => u.sub_unit_id == cellView.unitVO.id);
                    afterPanel.SetData(cellView.unitVO, inDeck, inSubUnit);
                    deckPowerView.SetTmpUnit(this.unitVO, cellView.unitVO);
                }
            }
        }

        /// <summary>
        /// If the chosen unit is not in the deck, its id is written into this slot. If it already
        /// occupies another slot, both entries go to DeckUnitVO.Swap. Example: this slot holds unit
        /// 3 and unit 7 sits in another slot, so those two entries are swapped. With nothing
        /// selected, the deck view is shown without a redraw.
        /// </summary>
        public virtual void OnDecide(DeckUnitVO deckUnitVO, DeckVO currentDeck)
        {
            if (selectedCellView != null)
            {
                var deckUnitVO_ = currentDeck.deck_units.FirstOrDefault(u => u.unit_id == selectedCellView.unitVO.id);
                if (deckUnitVO_ == null)
                {
                    deckUnitVO.unit_id = selectedCellView.unitVO.id;
                }
                else
                {
                    DeckUnitVO.Swap(deckUnitVO, deckUnitVO_);
                }
                GoBackToDeckView(true);
            }
            else
            {
                GoBackToDeckView();
            }
        }

        /// <summary>
        /// This view starts hiding first, the deck is redrawn only when asked, and then the deck
        /// view and header are shown.
        /// </summary>
        public void GoBackToDeckView(bool updateDeckView = false)
        {
            Hide();
            if (updateDeckView)
            {
                _deckView.UpdateDeck();
            }
            _deckView.Show();
            _deckScene.ShowDeckHeader();
        }


        /// <summary>
        /// Plays the fade from its start and deactivates the object 0.25 seconds later. It must be
        /// called while the object is active, because StartCoroutine cannot start on an inactive
        /// GameObject.
        /// </summary>
        public void Hide()
        {
            deckPowerView.Hide();
            GetComponent<Animator>().Play("AlphaFadeOut", 0, 0f);
            StartCoroutine(StartHide());
        }

        IEnumerator StartHide()
        {
            yield return new WaitForSeconds(0.25f);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the label sprite for the stored sort type and resizes the image to that sprite.
        /// </summary>
        void UpdateSortButtonLabel()
        {
            sortButtonLabel.sprite = listSortDialogView.sortButtonLabels.GetLabelAsset(App.core.deckEditUnitListConditionInfo.sortType);
            sortButtonLabel.SetNativeSize();
        }

        public void UpdateList()
        {
            var ignoreIds = unitVO == null ? new List<int>() : new List<int>() { unitVO.id };
            unitView.Show(App.core.deckEditUnitListConditionInfo, ignoreIds, unitVO != null);
        }

        void OnSelectUnitFilter(UnitListConditionInfo conditionInfo)
        {
            App.core.deckEditUnitListConditionInfo = conditionInfo;
            UpdateList();
        }


        /// <summary>
        /// Each dialog callback stores the new conditions on App.core so the next Show reuses them,
        /// then rebuilds the list. The sort callback also refreshes the sort label.
        /// </summary>
        void OnSelectUnitSort(UnitListConditionInfo conditionInfo)
        {
            App.core.deckEditUnitListConditionInfo = conditionInfo;
            UpdateSortButtonLabel();
            UpdateList();
        }

        void OnSelectUnitOrder(UnitListConditionInfo conditionInfo)
        {
            App.core.deckEditUnitListConditionInfo = conditionInfo;
            UpdateList();
        }
    }
}
