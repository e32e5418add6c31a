/*
 * Fills and shows a panel that sets a weapon's current enhance rank, HP and power beside the
 * values it would have after enhancing. Init must run before the panel is shown. Show and
 * ShowWithAnimation only activate it, and HideAfterPanel leaves just the current values visible.
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Weapon
{
	public class EnhanceBeforeAfterPanel : BaseScript
	{
		[SerializeField] private Number _beforeEnhanceRank;
		[SerializeField] private Number _afterEnhanceRank;
		[SerializeField] private Number _beforeEnhanceHpRatio;
		[SerializeField] private Number _afterEnhanceHpRatio;
		[SerializeField] private Number _beforeEnhancePowerRatio;
		[SerializeField] private Number _afterEnhancePowerRatio;
		[SerializeField] private Animator _animator;

		/// <summary>
		/// Each pair reads a current value and its after_enhance counterpart from the same VO. Only
		/// the after values get the extra SetNum argument. Every number is reactivated, which
		/// undoes an earlier HideAfterPanel.
		/// </summary>
		public void Init(WeaponVO vo)
		{
			_beforeEnhanceRank.SetNum(vo.enhance_rank);
			_afterEnhanceRank.SetNum(vo.after_enhance_rank, 0xFFCB5DFFu);
			_beforeEnhanceRank.SetActive();
			_afterEnhanceRank.SetActive();

			_beforeEnhanceHpRatio.SetNum(vo.hp);
			_afterEnhanceHpRatio.SetNum(vo.after_enhance_hp, 0xFFCB5DFFu);
			_beforeEnhanceHpRatio.SetActive();
			_afterEnhanceHpRatio.SetActive();

			_beforeEnhancePowerRatio.SetNum(vo.power);
			_afterEnhancePowerRatio.SetNum(vo.after_enhance_power, 0xFFCB5DFFu);
			_beforeEnhancePowerRatio.SetActive();
			_afterEnhancePowerRatio.SetActive();
		}

		public void Show()
		{
			SetActive();
		}

		public void ShowWithAnimation()
		{
			SetActive();
			_animator.Play("Show");
		}

		public void Hide()
		{
			SetActive(false);
		}

		/// <summary>
		/// Only the three after numbers are hidden; the panel itself and the current values stay
		/// active.
		/// </summary>
		public void HideAfterPanel()
		{
			_afterEnhanceRank.SetActive(false);
			_afterEnhanceHpRatio.SetActive(false);
			_afterEnhancePowerRatio.SetActive(false);
		}
	}
}
