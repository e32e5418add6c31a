/*
 * Displays one deck slot, either as an empty slot image or as the unit's cell, name and status.
 * Init must supply SceneAssets before SetData, because SetData loads the unit's face icon from it.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Deck
{
    public class DeckUnitPanel : MonoBehaviour
    {
        [SerializeField]
        Image unitSlot;

        [SerializeField]
        Text unitName;

        [SerializeField]
        Scenes.Unit.UnitCellView unitCell;

        [SerializeField]
        IUnitStatus unitStatus;

        SceneAssets _sceneAssets;

        public void Init(SceneAssets sceneAssets)
        {
            _sceneAssets = sceneAssets;
        }

        /// <summary>
        /// A null unit shows the empty slot. inDeck takes precedence over inSubUnit, and when
        /// neither is set the cell is marked as not in deck.
        /// </summary>
        public void SetData(UnitVO vo, bool inDeck = false, bool inSubUnit = false)
        {
            if (vo == null)
            {
                SetEmpty();
            }
            else
            {
                unitSlot.SetActive(false);
                unitCell.SetActive(true);
                unitName.SetActive(true);

                unitName.text = vo.name;

                if (inDeck) unitCell.SetInDeck(true);
                else if (inSubUnit) unitCell.SetInSubUnit(true);
                else unitCell.SetInDeck(false);

                unitCell.SetData(vo, _sceneAssets.Find<Sprite>(vo.face_icon_path),
                    Scenes.Unit.SortType.Level, null, null, null);

                if (unitCell.descriptionTrigger != null)
                {
                    unitCell.descriptionTrigger.sceneAssets = _sceneAssets;
                    // The description trigger is given a delegate that returns the unit passed to
                    // this call.
                    unitCell.descriptionTrigger.delegateUnit = () => vo;
                }
                unitStatus.SetData(vo);
            }

        }

        /// <summary>
        /// Shows the slot image and hides the cell and name; the status view is told there is no
        /// unit.
        /// </summary>
        public void SetEmpty()
        {
            unitSlot.SetActive(true);
            unitCell.SetActive(false);
            unitName.SetActive(false);
            unitStatus.SetData(null);
        }
    }
}
