/*
 * Sort-direction switch made of two buttons, only one of which is shown at a time. Each click
 * writes an order type into the shared WeaponListConditionInfo, passes it to the callback, then
 * swaps which button is visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Scenes.Weapon
{
	public class WeaponListOrderView : Core.BaseScript
	{
		[SerializeField]
		private Button ascButton;
		[SerializeField]
		private Button descButton;

		// ソート順
		private Action<WeaponListConditionInfo>  onClick;
		private WeaponListConditionInfo conditionInfo;

		public void Init(Action<WeaponListConditionInfo> onClick, WeaponListConditionInfo conditionInfo)
		{
			this.onClick = onClick;
			this.conditionInfo = conditionInfo;

			// The asc button sets Desc and the desc button sets Asc, so pressing the visible
			// button switches to the other direction and SetButtonsVisibility then shows the
			// button named after the new direction.
			SetButtonListener (ascButton, OrderType.Desc);
			SetButtonListener (descButton, OrderType.Asc);
		}

		private void SetButtonListener(Button button, OrderType orderType)
		{
			button.SetListener(() => {
				conditionInfo.orderType = orderType;
				onClick(conditionInfo);
				SetButtonsVisibility();
			});
		}

		/// <summary>
		/// Init does not call this, so until the first click the buttons keep the active state they
		/// already had.
		/// </summary>
		private void SetButtonsVisibility() {
			switch (conditionInfo.orderType) {
			case OrderType.Asc:
				ascButton.gameObject.SetActive (true);
				descButton.gameObject.SetActive (false);
				break;
			case OrderType.Desc:
				ascButton.gameObject.SetActive (false);
				descButton.gameObject.SetActive (true);
				break;
			default:
				break;
			}
		}
	}
}
