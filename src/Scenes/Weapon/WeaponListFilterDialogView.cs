/*
 * Modal filter dialog that toggles weapon-type flags and a lock flag directly on the
 * WeaponListConditionInfo passed to Init, then hands that same object to the select callback and
 * hides itself. Init must run before Show, because Show reads conditionInfo to redraw each
 * "CheckOn" image. Tapping the backdrop only hides the dialog, and any toggles already made stay
 * in the shared object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Scenes.Weapon
{
	public class WeaponListFilterDialogView : Core.BaseScript
	{
		[SerializeField]
		private Button modalButton;
		[SerializeField]
		private List<Button> weaponTypeButtons;
		[SerializeField]
		private Button lockButton;
		[SerializeField]
		private Button selectButton;

		private Action<WeaponListConditionInfo>  onClickSelect;
		private WeaponListConditionInfo conditionInfo;

		public void Init(Action<WeaponListConditionInfo> onClickSelect, WeaponListConditionInfo conditionInfo)
		{
			this.onClickSelect = onClickSelect;
			this.conditionInfo = conditionInfo;

			selectButton.SetListener(OnClickSelectButton);
			modalButton.SetListener(Hide);
			// Loops over conditionInfo.weaponTypes, so weaponTypeButtons needs at least that many
			// entries, and button i flips element i.
			for (int i = 0; i < conditionInfo.weaponTypes.Count; i++) {
				int innerI = i;
				SetButtonListener (weaponTypeButtons[i], conditionInfo.weaponTypes, innerI);
			}
			lockButton.SetListener ( () => {
				// チェックボックス切り替え
				var checkOnImage = lockButton.gameObject.FindDeep<Image>("CheckOn", true);
				// The image is set from the old value before the flag flips, so afterwards the
				// image matches the new locked value.
				checkOnImage.SetActive (!conditionInfo.locked);
				// 表示条件を切り替える
				conditionInfo.locked = !conditionInfo.locked;
			});
		}

		public void Show()
		{
			for (int i = 0; i < conditionInfo.weaponTypes.Count; i++) {
				SetButtonStatus (weaponTypeButtons [i], conditionInfo.weaponTypes [i]);
			}
			SetButtonStatus (lockButton, conditionInfo.locked);
			gameObject.SetActive (true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Only interaction is turned off; conditionInfo.locked keeps its current value and still
		/// takes part in filtering.
		/// </summary>
		public void UnactivateLockButton()
		{
			lockButton.SetInteractable (false);
		}

		private void SetButtonListener(Button button, List<bool> array, int index ) {
			button.SetListener ( () => {
				var checkOnImage = button.gameObject.FindDeep<Image>("CheckOn", true);
				// The list is captured by reference, so the flip is written straight into
				// conditionInfo.weaponTypes, with no copy kept for cancelling.
				checkOnImage.SetActive(!array[index]);
				array[index] = !array[index];
			});
		}

		/// <summary>
		/// Only sets the image and never touches the flag; Show uses this to bring the images back
		/// in line with conditionInfo.
		/// </summary>
		private void SetButtonStatus(Button button, bool status ) {
			var checkOnImage = button.gameObject.FindDeep<Image>("CheckOn", true);
			checkOnImage.SetActive(status);
		}

		private void OnClickSelectButton()
		{
			onClickSelect(conditionInfo);
			Hide();
		}
	}
}
