/*
 * Carries everything a row needs to render its unit cells. The constructor sets only units,
 * sortType, selectedUnitIds and sceneAssets. deckVO, the three callbacks and showUnitNameFlg stay
 * null or false unless the caller assigns them, and a null deckVO means no deck markers.
 */
using System.Collections.Generic;
using Core.VO;
using Core;
using UnityEngine.Events;

namespace Scenes.Unit
{
    public class UnitListInfo
    {
        public List<UnitVO> units;
        public DeckVO deckVO;
        public SortType sortType;
        public List<int> selectedUnitIds;
        public UnityAction<UnitCellView> onInit;
        public UnityAction<UnitCellView> onClick;
        public UnityAction<UnitCellView> onLongTap;
        public bool showUnitNameFlg;
        public SceneAssets sceneAssets;

        public UnitListInfo(List<UnitVO> units, SortType sortType, List<int> selectedUnitIds, SceneAssets sceneAssets) {
            this.units = units;
            this.sortType = sortType;
            this.selectedUnitIds = selectedUnitIds;
            this.sceneAssets = sceneAssets;
        }
    }
}
