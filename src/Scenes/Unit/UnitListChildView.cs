/*
 * Fills one table row of unit cells from a UnitListInfo. Slot i shows info.units[i] when that
 * entry exists, and the slots beyond it are cleared and hidden. For each shown cell it applies the
 * data, selection focus, deck markers and name visibility. It then runs onInit and hands the
 * description popup its scene assets and unit source.
 */
using System.Collections.Generic;
using Shared;
using System.Linq;
using Core;

namespace Scenes.Unit
{
    public class UnitListChildView : TableViewCell<UnitListInfo>
    {
        [UnityEngine.SerializeField]
        List<UnitCellView> cells = null;

        public override void UpdateContent(UnitListInfo info)
        {
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i].GetComponent<UnitCellView>();
                // Slot i maps straight to info.units[i], so a list shorter than cells leaves the
                // trailing slots empty.
                if (info.units.Count > i)
                {
                    var unitVO = info.units[i];
                    var faceIcon = info.sceneAssets.Find<UnityEngine.Sprite>(unitVO.face_icon_path);
                    cell.SetData(unitVO, faceIcon, info.sortType, info.onInit, info.onClick, info.onLongTap);
                    if (info.selectedUnitIds.Contains(unitVO.id))
                    {
                        cell.Focus();
                    }
                    else
                    {
                        cell.UnFocus();
                    }

                    // Markers are reset first because the cell may be reused from another row, and
                    // a null deckVO leaves them all hidden. A unit listed both as a main unit and
                    // as a sub unit shows only the deck marker.
                    cell.HideInDeck();
                    if (info.deckVO != null)
                    {
                        var isInDeck = info.deckVO.deck_units.Any(vo => vo.unit_id == cell.unitVO.id);
                        var isInSubDeck = info.deckVO.deck_units.Any(vo => vo.sub_unit_id == cell.unitVO.id);
                        if (isInDeck)
                        {
                            cell.SetInDeck(isInDeck);
                        }
                        else if (isInSubDeck)
                        {
                            cell.SetInSubUnit(isInSubDeck);
                        }
                    }

                    cell.SetUnitName(info.showUnitNameFlg);

                    if (info.onInit != null) {
                        info.onInit(cell);
                    }

                    // 詳細ポップアップ
                    if (cell.descriptionTrigger != null)
                    {
                        cell.descriptionTrigger.sceneAssets = info.sceneAssets;
                        // unitVO is declared inside the loop, so each cell's delegate keeps its
                        // own unit rather than the last one.
                        cell.descriptionTrigger.delegateUnit = () => { return unitVO; };
                    }
                    cell.SetActive(true);
                }
                else
                {
                    cell.Clear();
                    cell.SetActive(false);
                }
            }

        }
    }
}
