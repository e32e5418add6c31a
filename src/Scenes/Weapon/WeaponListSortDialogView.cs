/*
 * Modal sort dialog with one toggle per sort type, where a toggle's position in the list is the
 * SortType value it selects. Changing a toggle writes that sort type into the shared condition
 * object, calls the callback and hides the dialog. Init wires the listeners and switches on the
 * toggle for the current sort type, and Show refreshes the label colours before appearing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;

namespace Scenes.Weapon
{
	public class WeaponListSortDialogView : Core.BaseScript
	{
		[SerializeField]
		private Button modalButton;
		[SerializeField]
		private List<Toggle> toggles;

		// ソート順
		private Action<WeaponListConditionInfo>  onClick;
		private WeaponListConditionInfo conditionInfo;
		private WeaponSortLabelAssets _cachedSortButtonLabels;
		/// <summary>
		/// Looked up on first access and cached. If no component is found, the lookup runs again on
		/// the next access.
		/// </summary>
		public WeaponSortLabelAssets sortButtonLabels {
			get {
				if (_cachedSortButtonLabels == null) {
					_cachedSortButtonLabels = GetComponent<WeaponSortLabelAssets>();
				}
				return _cachedSortButtonLabels;
			}
		}

		public void Init(Action<WeaponListConditionInfo> onClick, WeaponListConditionInfo conditionInfo)
		{
			this.onClick = onClick;
			this.conditionInfo = conditionInfo;

			modalButton.SetListener(Hide);
			for (int i = 0; i < toggles.Count; i++) {
				// Null slots are skipped but still use up an index, so later toggles keep their
				// sort type values.
				if (toggles[i] == null) continue;
				int innerI = i;
				SetButtonListener (toggles[i], innerI);
				// Enum.ToObject maps index i straight to the SortType whose underlying value is i.
				if (conditionInfo.sortType == (SortType)Enum.ToObject (typeof(SortType), innerI)) {
					toggles[i].isOn = true;
				}
			}
		}

		public void Show()
		{
			OnToggle ();
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Only refreshes label colours and does not change which toggle is on.
		/// </summary>
		private void OnToggle() {
			foreach (var toggle in toggles) {
				if (toggle == null) continue;
				toggle.SetToggleLabelColor();
			}
		}

		private void SetButtonListener(Toggle toggle, int index)
		{
			// The bool argument is ignored, so switching a toggle off also applies its sort type
			// and closes the dialog.
			toggle.SetListener((bool _) => {
				// 並び順を切り替える
				conditionInfo.sortType = (SortType)Enum.ToObject(typeof(SortType), index);
				// 並び順を切り替えたあとの処理
				onClick(conditionInfo);
				// ダイアログを閉じる
				Hide();
			});
		}
	}
}
