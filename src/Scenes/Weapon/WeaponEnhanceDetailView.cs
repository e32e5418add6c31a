/*
 * Fills the enhance detail area for one weapon: its cell with the enhance rank hidden, the
 * before/after panel made visible, and a rank gauge. HideAfterPanel reduces the display to the
 * current values.
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Weapon
{
	public class WeaponEnhanceDetailView : BaseScript
	{
		[SerializeField]
		private WeaponCellView cellView;

		[SerializeField]
		private EnhanceBeforeAfterPanel beforeAfterPanel;

		[SerializeField]
		private Number weaponEnhanceRank;

		[SerializeField]
		private Number maxEnhanceRank;

		[SerializeField]
		private Image enhanceBar;

		const float DefaultExpWidth = 182f;
		const float DefaultExpHeight = 10f;

		public void Init(WeaponVO weaponVO, Sprite icon)
		{
			cellView.SetActive(true);
			cellView.SetData(
				weaponVO,
				icon,
				SortType.None
			);
			cellView.HideEnhanceRank();
			cellView.Activate(true, string.Empty);
			cellView.Put();

			beforeAfterPanel.Init(weaponVO);

			beforeAfterPanel.Show();
			SetEnhanceGauge(weaponVO);
		}

		void SetEnhanceGauge(WeaponVO weaponVO)
		{
			weaponEnhanceRank.SetNum(weaponVO.enhance_rank);
			maxEnhanceRank.SetNum(weaponVO.max_enhance_rank);

			// Float division gives the filled fraction: rank 3 of 10 fills 0.3 of the bar.
			enhanceBar.fillAmount = (float) weaponVO.enhance_rank / (float) weaponVO.max_enhance_rank;
		}

		public void HideAfterPanel(WeaponVO weaponVO)
		{
			// The max field is overwritten with the current rank, and the panel keeps only its
			// current values.
			maxEnhanceRank.SetNum(weaponVO.enhance_rank);
			beforeAfterPanel.HideAfterPanel();
		}
	}
}
