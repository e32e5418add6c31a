/*
 * Builds one reward row in a catalog list. SetData fills the texts and sets the claim button and
 * completed marker from the reward's status. UpdateComplete switches the row to its completed look
 * without touching the data. Clear empties the row and drops its listeners so it can be reused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Core.VO;

namespace Scenes.Catalog {
	public class CatalogRewardPanelView : BaseScript {
        [SerializeField] Text title;

        [SerializeField] Text itemName;

        [SerializeField] Button rewardButton;

        [SerializeField] GameObject complete;

        [HideInInspector] public CatalogDefeatRewardVO catalogRewardVO;

        public UnityAction<CatalogRewardPanelView> onClick;

        /// <summary>
        /// The title is the required count followed by a fixed suffix, so a require_num of 10 shows
        /// "10" and then that suffix. The item text reads name, "×", count.
        /// </summary>
        public void SetData(CatalogDefeatRewardVO vo, UnityAction<CatalogRewardPanelView> onClick = null) {
            catalogRewardVO = vo;
            this.onClick = onClick;

            title.text = catalogRewardVO.require_num.ToString() + "回討伐達成！";
            itemName.text = catalogRewardVO.reward.name.ToString() + "×" + catalogRewardVO.reward.num.ToString();

            switch (catalogRewardVO.status) {
                case CatalogDefeatStatus.UnAchieve: {
                        rewardButton.SetActive(true);
                        rewardButton.SetInteractable(false);
                        complete.SetActive(false);
                        break;
                    }
                case CatalogDefeatStatus.Achieve: {
                        rewardButton.SetActive(true);
                        rewardButton.SetInteractable(true);
                        complete.SetActive(false);
                        break;
                    }
                // This branch hides the button without changing its interactable flag, so the flag
                // keeps whatever an earlier call set.
                case CatalogDefeatStatus.Complete: {
                        rewardButton.SetActive(false);
                        complete.SetActive(true);
                        break;
                    }
            }

            // The lambda captures the onClick parameter, not the field. Clearing or replacing the
            // field later does not change what the button calls.
            if (onClick != null) rewardButton.SetListener(() => { onClick(this); });
        }

        public void UpdateComplete() {
            rewardButton.SetActive(false);
            complete.SetActive(true);
        }

        public void Clear() {
            catalogRewardVO = null;
            onClick = null;
            title.text = string.Empty;
            itemName.text = string.Empty;
            rewardButton.onClick.RemoveAllListeners();
        }
    }
}
