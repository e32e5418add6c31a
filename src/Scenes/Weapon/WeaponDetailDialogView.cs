/*
 * Drives a dialog showing one weapon's details: cell icon, name, level and experience gauge,
 * evolve markers, enhance rank, HP and power with their enhance ratios, and ability text. Init
 * wires the buttons once. PutWeapon fills every field and stores the WeaponVO that the combine and
 * enhance buttons act on. RemoveWeapon blanks the fields and hides the stat numbers. Show opens
 * the dialog, and the modal background button hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Shared;
using Core;
using Core.VO;

namespace Scenes.Weapon {
	public class WeaponDetailDialogView : BaseScript {
		[SerializeField] Button modalButton;
		[SerializeField] Button combineButton;
		[SerializeField] Button enhanceButton;
		[SerializeField] WeaponCellView cellView;
		[SerializeField] Text weaponName;
		[SerializeField] Button lockButton;
		[SerializeField] Button unLockButton;
		[SerializeField] Number weaponLevel;
		[SerializeField] Number weaponMaxLevel;
		[SerializeField] Image expBar;
		[SerializeField] List<Image> weaponEvolveBlanks;
		[SerializeField] Number weaponEanhanceRank;
		[SerializeField] Number weaponHp;
		[SerializeField] Number weaponEnhanceHpRatio;
		[SerializeField] Number weaponPower;
		[SerializeField] Number weaponEnhancePowerRatio;
		[SerializeField] Text weaponAbilityName;
		[SerializeField] Text weaponAbilityDescription;

		/// <summary>
		/// Set by PutWeapon and read by both button handlers; RemoveWeapon does not clear it, so
		/// the handlers need PutWeapon to have run at least once.
		/// </summary>
		private WeaponVO weaponVO;

		public WeaponDetailDialogView() {
		}


		/// <summary>
		/// Lock and unlock share one callback; which of the two is visible is switched separately
		/// by ToggleLockButton.
		/// </summary>
		public void Init(UnityAction onToggleLock) {
			combineButton.SetListener(OnClickCombineButton);
			enhanceButton.SetListener(OnClickEnhanceButton);
			lockButton.SetListener(onToggleLock);
			unLockButton.SetListener(onToggleLock);
			modalButton.SetListener(Hide);
		}


		public void PutWeapon(WeaponVO weaponVO, Sprite icon) {
			this.weaponVO = weaponVO;

			cellView.SetActive(true);
			// Name and enhance rank are hidden on the cell because the dialog shows both in its
			// own fields.
			cellView.SetData(weaponVO, icon, SortType.None, 0, null, null, null);
			cellView.HideName();
			cellView.HideEnhanceRank();

			weaponName.text = weaponVO.name;
			weaponLevel.SetNum(weaponVO.level, Number.Pattern.Default, 0);
			weaponMaxLevel.SetNum(weaponVO.max_level, Number.Pattern.Default, 0);
			WeaponUtil.SetExpSlider(expBar, weaponVO.level, weaponVO.max_level, weaponVO.exp);
			WeaponUtil.ShowEvolves(weaponEvolveBlanks, weaponVO.evolved_num, weaponVO.max_evolve_num);

			weaponEanhanceRank.SetNum(weaponVO.enhance_rank, Number.Pattern.Default, 0);
			weaponHp.SetNum(weaponVO.hp, Number.Pattern.Default, 0);
			weaponEnhanceHpRatio.SetNum(weaponVO.enhance_hp_ratio/10, Number.Pattern.Default, 0);
			weaponPower.SetNum(weaponVO.power, Number.Pattern.Default, 0);
			weaponEnhancePowerRatio.SetNum(weaponVO.enhance_power_ratio/10, Number.Pattern.Default, 0);
			// Re-shown here because RemoveWeapon hides them.
			weaponEanhanceRank.SetActive(true);
			weaponHp.SetActive(true);
			weaponEnhanceHpRatio.SetActive(true);
			weaponPower.SetActive(true);
			weaponEnhancePowerRatio.SetActive(true);

			weaponAbilityName.text = weaponVO.skill_name;
			weaponAbilityDescription.text = weaponVO.skill_description;
			ToggleLockButton(weaponVO.locked);
		}


		public void RemoveWeapon() {
			cellView.Clear();
			cellView.Default();
			cellView.SetActive(false);
			weaponName.text = string.Empty;
			lockButton.SetActive(false);
			unLockButton.SetActive(false);

			weaponLevel.Reset();
			weaponMaxLevel.Reset();
			// Level equal to max level makes SetExpSlider leave the gauge empty without looking up
			// a max experience.
			WeaponUtil.SetExpSlider(expBar, 1, 1, 0);
			// A max of zero leaves every evolve blank hidden.
			WeaponUtil.ShowEvolves(weaponEvolveBlanks, 0, 0);

			weaponEanhanceRank.SetActive(false);
			weaponHp.SetActive(false);
			weaponEnhanceHpRatio.SetActive(false);
			weaponPower.SetActive(false);
			weaponEnhancePowerRatio.SetActive(false);
			weaponAbilityName.text = string.Empty;
			weaponAbilityDescription.text = string.Empty;
		}


		/// <summary>
		/// Exactly one of the two buttons is visible: true shows lockButton, false shows
		/// unLockButton.
		/// </summary>
		public void ToggleLockButton(bool locked) {
			lockButton.SetActive(locked);
			unLockButton.SetActive(!locked);
		}


		public void OnClickCombineButton() {
			// A combinable weapon opens the combine scene by id; otherwise only a notice message
			// appears.
			if (weaponVO.isCombinable) {
				WeaponCombineScene.Load(weaponVO.id);
			} else {
				App.layer.modal.ShowNoticeMessage("最大レベルのため、強化することが出来ません。");
			}
		}


		public void OnClickEnhanceButton() {
			if (!weaponVO.IsMaxEnhanceRank) {
				WeaponEnhanceScene.Load(weaponVO.id);
			} else {
				App.layer.modal.ShowNoticeMessage("最大精錬ランクのため、精錬することが出来ません。");
			}
		}


		/// <summary>
		/// On the first visit to the weapon scene the help view is shown first, and the dialog
		/// appears only from its completion callback.
		/// </summary>
		public void Show() {
			if (!(App.core.player.HasVisited(AppConst.SceneType.Weapon))) {
				App.layer.tutorial.ShowHelpView(AppConst.SceneType.Weapon, () => {
					gameObject.SetActive(true);
				});
			} else {
				gameObject.SetActive(true);
			}
		}


		void Hide() {
			gameObject.SetActive(false);
		}
	}
}
