/*
 * Toggles two marker objects on a unit entry so that at most one shows: setting either flag hides
 * the other, whatever value is passed.
 */
using UnityEngine;

namespace Scenes.Deck
{
    public class UnitDeckFlg : MonoBehaviour
    {
        [SerializeField]
        private GameObject
            deckFlg;
        [SerializeField]
        private GameObject
            subUnitFlg;

        public void SetInDeckFlg(bool enable)
        {
            deckFlg.SetActive(enable);
            subUnitFlg.SetActive(false);
        }

        public void SetInSubUnitFlg(bool enable)
        {
            deckFlg.SetActive(false);
            subUnitFlg.SetActive(enable);
        }
    }
}
