/*
 * Shows a region's reward panel, hidden unless show_reward is set. Otherwise it fills in the
 * reward name, a percentage and a gauge from the achievement counts, and a button that asks the
 * scene to grant the reward. Init must supply the scene before that button is clicked.
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog {
	public class CatalogEnemyRegionRewardView : BaseScript {
		[SerializeField] Text rewardName;
		[SerializeField] Image MedalIcon;
		[SerializeField] Sprite achieveMedalImage;
		[SerializeField] Sprite completeMedalImage;
		[SerializeField] Image achievementRatioGauge;
		[SerializeField] Number achievementRatio;
		[SerializeField] Button rewardButton;
		[SerializeField] GameObject completeGO;

		private CatalogScene scene;
		private RegionVO region;

		public void Init(CatalogScene scene) {
			this.scene = scene;
		}

		public void SetRegionVO(RegionVO region) {
			this.region = region;
			if (region.show_reward) {
				SetActive(true);
				rewardName.text = region.reward_name;
				// With 3 of 4 achievements the ratio is 0.75, shown as 75 and as a three-quarter
				// gauge; the int cast drops any fraction.
				float ratio = (float)region.achievement_count / (float)region.max_achievement_count;
				achievementRatio.SetNum((int)(ratio * 100f));
				achievementRatioGauge.fillAmount = ratio;
				rewardButton.SetListener(OnClickRewardButton);
				if (region.achievement_flg) {
					rewardButton.SetInteractable(true);
				} else {
					rewardButton.SetInteractable(false);
				}
				if (region.complete_flg) {
					MedalIcon.sprite = completeMedalImage;
					completeGO.SetActive(true);
					rewardButton.SetActive(false);
				} else {
					MedalIcon.sprite = achieveMedalImage;
					completeGO.SetActive(false);
					rewardButton.SetActive(true);
				}
			} else {
				SetActive(false);
			}
		}

		private void OnClickRewardButton() {
			// Disabled first, so repeated taps cannot request the reward again before the panel is
			// refreshed.
			rewardButton.SetInteractable(false);
			scene.RewardRegionComplete(region);
		}
	}
}
