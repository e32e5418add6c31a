/*
 * Shows a compact summary of a player's deck. It fills three numeric totals and one cell per deck
 * slot, and each cell's face icon sprite is looked up from the scene's loaded assets by path.
 */
using System.Collections.Generic;
using UnityEngine;
using Shared;
using Core;
using Core.VO;
using Scenes.Unit;

namespace Scenes.Profile
{
    public class DeckThumbnailView : BaseScript
    {
        [SerializeField]
        private Number deckPower;

        [SerializeField]
        private Number hp;

        [SerializeField]
        private Number power;

        [SerializeField]
        private List<UnitCellView> deckUnitCells = null;

        public void Init(ProfileDeckVO vo, SceneAssets assets)
        {
            deckPower.SetNum(vo.deck_power, uint.MaxValue);
            hp.SetNum(vo.hp, uint.MaxValue);
            power.SetNum(vo.power, uint.MaxValue);

            // The loop runs AppConst.DeckUnitNum times and indexes both vo.units and deckUnitCells
            // directly. Each list must therefore hold at least that many entries, or an index
            // exception is thrown.
            for (int i = 0; i < AppConst.DeckUnitNum; i++)
            {
                deckUnitCells[i].SetData(
                    vo.units[i],
                    assets.Find<Sprite>(vo.units[i].face_icon_path),
                    SortType.Level);
            }
        }

        public void Show()
        {
            SetActive(true);
        }
        public void Hide()
        {
            SetActive(false);
        }
    }
}
