/*
 * Drives a header bar with three sub-views: stamina, raid point and power. Init must run before
 * the views are used, because it calls Init on each view. Show chooses which of the views appear,
 * and Hide turns the whole layer off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Shared;
using Core;
using Core.VO;

namespace Core
{
    public class GlobalHeaderLayer : BaseScript
	{
		[SerializeField]
		private HeaderStaminaView staminaView = null;

        [SerializeField]
        private HeaderRaidPointView raidPointView = null;

		[SerializeField]
		private HeaderPowerView powerView = null;

		public void Init()
		{
			this.staminaView.Init();

            this.raidPointView.Init();

			this.powerView.Init();
		}

        public void Show(bool stamina, bool raidPoint, bool power, bool eventItem, TextAnchor anchor = TextAnchor.UpperRight)
		{
			// The layout group's alignment is set from the anchor argument. Every view is then
			// hidden before only the requested ones are shown again, so views from an earlier Show
			// call never stay visible by mistake.
			GetComponent<HorizontalLayoutGroup>().childAlignment = anchor;

            staminaView.Hide();

            raidPointView.Hide();

            powerView.Hide();

            SetActive(true);

			if (stamina)
			{
				staminaView.Show();
			}

            if (raidPoint)
            {
                raidPointView.Show();
            }

			if (power)
			{
				powerView.Show();
			}
		}

		/// <summary>
		/// Calls Show on powerView again without changing the other views or the layer's active
		/// state.
		/// </summary>
		public void UpdateChargePoint()
		{
			powerView.Show();
		}

		public void Hide()
		{
            SetActive(false);
		}
	}
}
