using UnityEngine;
using UnityEngine.UI;
using Shared;
using System.Collections.Generic;
using System;
using Core;

namespace Scenes.Unit
{
	/// <summary>
	/// Sort-type picker; each toggle's position in the list is read as a SortType value.
	/// </summary>
	public class UnitListSortDialogView : BaseScript
	{
		[SerializeField] Button modalButton;
		[SerializeField] List<Toggle> toggles;
		Action<UnitListConditionInfo> onClick;
		
		UnitListConditionInfo conditionInfo;
		UnitSortLabelAssets _cachedSortButtonLabels;

		public void Init(
			Action<UnitListConditionInfo> onClick,
			UnitListConditionInfo conditionInfo)
		{
			this.onClick = onClick;
			this.conditionInfo = conditionInfo;

			modalButton.SetListener(Hide);
			// Null entries keep their slot, so the indices of later toggles still line up with
			// SortType values.
			for (int i = 0; i < toggles.Count; i++)
			{
				if (toggles[i] == null)
				{
					continue;
				}
				var index = i;
				SetButtonListener(toggles[i], index);
				if (conditionInfo.sortType == (SortType)System.Enum.ToObject(typeof(SortType), index))
				{
					toggles[i].isOn = true;
				}
			}
			// The dialog starts hidden until Show is called.
			Hide();
		}

		/// <summary>
		/// Looked up on first use and cached afterwards.
		/// </summary>
		public UnitSortLabelAssets sortButtonLabels
		{
			get
			{
				if (_cachedSortButtonLabels == null) {
					_cachedSortButtonLabels = GetComponent<UnitSortLabelAssets>();
				}
				return _cachedSortButtonLabels;
			}
		}

		public void Show()
		{
			// Recolors labels before the dialog appears, so the current toggle state is shown.
			this.OnToggle();
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		void SetButtonListener(Toggle toggle, int index)
		{
			// Changes the shared conditionInfo in place, reports it, then closes the dialog.
			toggle.SetListener((_) => {
				this.conditionInfo.sortType = (SortType)System.Enum.ToObject(typeof(SortType), index);
				this.onClick.Invoke(this.conditionInfo);
				this.Hide();
			});
		}

		private void OnToggle()
		{
			foreach (var toggle in this.toggles)
			{
				if (toggle == null)
				{
					continue;
				}
				toggle.SetToggleLabelColor();
			}
		}
	}
}
