using UnityEngine;
using UnityEngine.UI;
using Shared;

namespace Scenes.Unit
{
	/// <summary>
	/// Side panel showing the selected unit's stats and its select button.
	/// </summary>
	public class UnitRightPanelStatusView : Core.BaseScript
	{
		[SerializeField] Number unitLevel;
		[SerializeField] Number unitMaxLevel;

		[SerializeField] Image expBar;
		[SerializeField] Number unitHp;
		[SerializeField] Number unitPower;

		[SerializeField] Text unitAbilityName;
		[SerializeField] Text unitSpAbilityName;
		[SerializeField] Button selectUnitButton;
		[SerializeField] Button unSelectableButton;

		public void Init(
			UnityEngine.Events.UnityAction onSelect,
			UnityEngine.Events.UnityAction onUnSelect)
		{
			selectUnitButton.SetListener(onSelect);
			unSelectableButton.SetListener(onUnSelect);
		}

		public void PutUnit(Core.VO.UnitVO unitVO, bool enableButton)
		{
			// Level number is tinted once the unit reaches max level; other numbers use
			// uint.MaxValue.
			uint textColor = unitVO.IsMaxLevel ? 0xFF0000FFu : uint.MaxValue;
			unitLevel.SetNum(unitVO.level, textColor, 0);
			unitMaxLevel.SetNum(unitVO.max_level, uint.MaxValue, 0);
			UnitUtil.SetExpSlider(expBar, unitVO.level, unitVO.max_level, unitVO.exp);
			unitHp.SetNum(unitVO.total_hp, uint.MaxValue, 0);
			unitPower.SetNum(unitVO.total_power, uint.MaxValue, 0);
			unitAbilityName.text = unitVO.battle_ability.name;
			unitSpAbilityName.text = unitVO.sp_battle_ability.name;
			// The blocking button is shown exactly when selecting is disabled.
			unSelectableButton.SetActive(!enableButton);
			selectUnitButton.SetInteractable(enableButton);
		}

		public void RemoveUnit()
		{
			unitLevel.Reset();
			unitMaxLevel.Reset();
			// Level 1 of max 1 leaves the bar empty, because SetExpSlider fills only below max
			// level.
			UnitUtil.SetExpSlider(expBar, 1, 1, 0);
			unitHp.Reset();
			unitPower.Reset();
			unitAbilityName.text = string.Empty;
			unitSpAbilityName.text = string.Empty;
			// The blocking button is left as the last PutUnit set it.
			selectUnitButton.SetInteractable(false);
		}
	}
}
