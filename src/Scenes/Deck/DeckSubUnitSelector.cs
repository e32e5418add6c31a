/*
 * Picker for a slot's sub unit, built on the main-unit picker. A click on the slot's current sub
 * unit removes it, and a unit already used as a main unit in the deck is refused. Other clicks
 * toggle a selection that previews the change in the power view. OnDecide moves the chosen unit
 * into this slot, taking it out of any other slot's sub place first.
 */
using UnityEngine;
using Scenes.Unit;
using Core;
using Core.VO;
using System.Linq;

namespace Scenes.Deck
{
    public class DeckSubUnitSelector : DeckUnitSelector {

        const string warnMsg = "すでにメイン式姫として編成中の式姫は選択できません。";

        public override void OnClick(UnitCellView cellView, DeckUnitVO deckUnitVO, DeckVO currentDeck)
        {
            if (cellView.unitVO.id == deckUnitVO.sub_unit_id)
            {
                currentDeck.RemoveSubUnitById(deckUnitVO.sub_unit_id);
                GoBackToDeckView(true);
            }
            else
            {
                var isAlreadyMainUnit = currentDeck.deck_units.Any(u => u.unit_id == cellView.unitVO.id);
                if (isAlreadyMainUnit)
                {
                    App.layer.modal.ShowNoticeMessage(warnMsg);
                    return;
                }

                if (selectedCellView != null)
                {
                    selectedCellView.UnFocus();
                }

                // Clicking the selected cell again clears the selection, the after panel and the
                // power preview.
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
                    var isAlreadySubUnit = currentDeck.deck_units.Any(u => u.sub_unit_id == cellView.unitVO.id);
                    afterPanel.SetData(cellView.unitVO, false, isAlreadySubUnit);
                    deckPowerView.SetTmpSubUnit(unitVO, cellView.unitVO);
                }
            }
        }

        public override void SetBeforePanel(UnitCellView[] unitCellViews, UnitVO unitVO)
        {
            // 前のユニット
            if (unitVO == null)
            {
                beforePanel.SetEmpty();
            }
            else
            {
                beforePanel.SetData(unitVO, false, true);
            }
        }

        bool IsUnitOrSubUnit(DeckUnitVO u, int id)
        {
            return u.unit_id == id || u.sub_unit_id == id;
        }

        public override void OnDecide(DeckUnitVO deckUnitVO, DeckVO currentDeck)
        {
            if (selectedCellView != null)
            {
                // A unit can be the sub unit of only one slot, so any slot that already holds it
                // as a sub unit is emptied first. Example: if slot 2 has sub unit 7 and 7 is
                // chosen for slot 5, slot 2 gets 0 and slot 5 gets 7.
                var _deckUnitVO = currentDeck.deck_units.FirstOrDefault(u => u.sub_unit_id == selectedCellView.unitVO.id);
                if (_deckUnitVO != null)
                {
                    _deckUnitVO.sub_unit_id = 0;
                }
                deckUnitVO.sub_unit_id = selectedCellView.unitVO.id;
                GoBackToDeckView(true);
                return;
            }
            // Nothing was selected, so the picker closes with false and the deck is left
            // unchanged.
            GoBackToDeckView(false);
        }
    }
}
