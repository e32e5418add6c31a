/*
 * Previews how the selected material weapons change the enhanced weapon. The before gauge shows
 * the weapon as it is; the after gauge shows its evolve count, level, exp bar and exp to the next
 * level once every material is used. Materials are read live from the list view, so each redraw
 * reflects its current selection. UpdateEvolves sets currentMaxLevel, which UpdateNextExp then
 * reads while setting currentLevel for IsMaxLevel, so redraws must call them in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Weapon
{
	public class WeaponCombineSelectMaterialView : BaseScript
	{
		[SerializeField]
		private WeaponCombineMaterialWeaponListView materialsView;

		[SerializeField]
		private Image notice;

		[SerializeField]
		private List<Image> materials;

		[SerializeField]
		private Button materialButton;

		[Header("Before Gauge")]
		[SerializeField]
		private Number beforeLevels;

		[SerializeField]
		private Image beforeExpBar;

		[SerializeField]
		private List<Image> beforeEvolveBlanks;

		[SerializeField]
		private Text beforeNextExpLabel;

		[SerializeField]
		private Text beforeNextExp;

		[Header("After Gauge")]
		[SerializeField]
		private Number afterLevels;

		[SerializeField]
		private Image afterExpBar;

		[SerializeField]
		private List<Image> aftreEvolveBlanks;

		[SerializeField]
		private Text afterNextExpLabel;

		[SerializeField]
		private Text afterNextExp;

		private int currentLevel;
		private int currentMaxLevel;
		private WeaponVO weaponVO;

		List<WeaponVO> materialWeaponVOs
		{
			get { return materialsView.materialWeaponVOs; }
		}

		public int MaxMaterialNum
		{
			get { return materials.Count; }
		}

		public void Init(WeaponVO weaponVO, UnityAction onClick)
		{
			this.weaponVO = weaponVO;
			materialButton.SetListener(onClick);
			WeaponUtil.SetExpSlider(beforeExpBar, currentLevel, weaponVO.max_level, weaponVO.exp);
			WeaponUtil.SetExpSlider(afterExpBar,  currentLevel, weaponVO.max_level, weaponVO.exp);
		}

		/// <summary>
		/// PutSourceWeapon runs first because it resets currentLevel to the weapon's level, and
		/// UpdateEvolves must come before UpdateNextExp, which needs currentMaxLevel.
		/// </summary>
		public void Put(List<Sprite> icons)
		{
			PutSourceWeapon();
			PutMaterialWeapons(icons);
			UpdateEvolves();
			UpdateGetExp();
			UpdateNextExp();
		}

		void PutSourceWeapon()
		{
			currentLevel = weaponVO.level;

			// 強化前
			beforeLevels.SetNumStr(
				String.Format("{0}/{1}", weaponVO.level, weaponVO.max_level)
			);
			// The label shows the next level, capped at max_level: with a max of 10, both level 9
			// and level 10 show Lv10.
			var nextLevel = weaponVO.level + 1;
			if (nextLevel >= weaponVO.max_level) {
				beforeNextExpLabel.text = "Lv" + weaponVO.max_level + "まで";
			} else {
				beforeNextExpLabel.text = "Lv" + nextLevel + "まで";
			}
			beforeNextExp.text = (WeaponExpMasterVO.MaxExp(
				weaponVO.level,
				weaponVO.max_level) - weaponVO.exp
			).ToString();
			WeaponUtil.SetExpSlider(beforeExpBar, currentLevel, weaponVO.max_level, weaponVO.exp);

			// 進化数
			WeaponUtil.ShowEvolves(
				beforeEvolveBlanks,
				weaponVO.evolved_num,
				weaponVO.max_evolve_num
			);
		}

		void PutMaterialWeapons(List<Sprite> icons)
		{
			// Slot i shows material i, and slots past the selection are hidden; icons needs an
			// entry for each material shown.
			notice.gameObject.SetActive(materialWeaponVOs.Count == 0);

			for (var i = 0; i < materials.Count; i++)
			{
				var weaponCell = materials[i].gameObject.FindDeep<WeaponCellView>("WeaponCell");
				if (materialWeaponVOs.Count > i)
				{
					weaponCell.SetActive(true);
					weaponCell.SetData(
						materialWeaponVOs[i],
						icons[i],
						SortType.None
					);
					weaponCell.HideName();

					// A material with the same code as the weapon counts toward evolving and is
					// marked so, unless the weapon is already fully evolved.
					if (weaponCell.weaponVO.code == weaponVO.code)
					{
						if (weaponVO.IsMaxEvolve)
						{
							weaponCell.HideCanEvolve();
						}
						else
						{
							weaponCell.ShowCanEvolve();
						}
					}
					else
					{
						weaponCell.HideCanEvolve();
					}
				}
				else
				{
					weaponCell.gameObject.SetActive(false);
				}
			}
		}

		public void UpdateWeaponVO(WeaponVO weapon)
		{
			this.weaponVO = weapon;
		}

		/// <summary>
		/// Hides every slot, rolls the list view back to its backup and redraws the gauges without
		/// placing materials again.
		/// </summary>
		public void RemoveMaterailWeapons()
		{
			for (var i = 0; i < materials.Count; i++)
			{
				var weaponCell = materials[i].gameObject.FindDeep<WeaponCellView>("WeaponCell");
				weaponCell.gameObject.SetActive(false);
			}
			materialsView.Rollback();
			UpdateView();
		}

		private void UpdateView()
		{
			PutSourceWeapon();
			UpdateEvolves();
			UpdateGetExp();
			UpdateNextExp();
		}

		void UpdateMaterialWeaonVOs()
		{

		}

		/// <summary>
		/// Each material with the same code adds one evolve, clamped to max_evolve_num, and the
		/// resulting count picks the level cap, so evolve_max_levels needs max_evolve_num + 1
		/// entries. Example: 1 of 3 evolves plus two same-code materials gives 3, the cap
		/// evolve_max_levels[3], and a gain of 2.
		/// </summary>
		void UpdateEvolves()
		{
			var afterEvolvedNum = weaponVO.evolved_num;
			foreach (var materialWeaponVO in materialWeaponVOs)
			{
				if (materialWeaponVO.code == weaponVO.code)
				{
					afterEvolvedNum++;
				}
			}
			if (afterEvolvedNum > weaponVO.max_evolve_num)
			{
				afterEvolvedNum = weaponVO.max_evolve_num;
			}
			currentMaxLevel = weaponVO.evolve_max_levels[afterEvolvedNum];

			WeaponUtil.ShowEvolves(
				aftreEvolveBlanks,
				afterEvolvedNum,
				weaponVO.max_evolve_num,
				afterEvolvedNum - weaponVO.evolved_num
			);
		}

		void UpdateGetExp()
		{
		}

		/// <summary>
		/// Spends the materials' exp level by level up to currentMaxLevel. Example: the weapon is
		/// at level 5 with 30 exp, MaxExp is 100 at level 5 and 120 at level 6, and the materials
		/// give 150. Level 5 needs 70, which leaves 80; level 6 needs 120, so the loop stops at
		/// level 6 with 40 still needed and the gauge at 120 − 40 = 80. With no materials the loop
		/// is skipped and the before values repeat.
		/// </summary>
		void UpdateNextExp()
		{
			var level = weaponVO.level;
			var nextExp = WeaponExpMasterVO.MaxExp(level, currentMaxLevel) - weaponVO.exp;

			var total_exp = Exp;
			var maxExp = 0;

			while (total_exp > 0)
			{
				// At the cap no more exp is needed, and any remaining exp is ignored.
				if (level >= currentMaxLevel)
				{
					nextExp = 0;
					break;
				}

				maxExp = WeaponExpMasterVO.MaxExp(level, currentMaxLevel);
				// Only the starting level subtracts the exp the weapon already holds; later levels
				// need their full amount.
				if (level == weaponVO.level)
				{
					nextExp = maxExp - weaponVO.exp;
				}
				else
				{
					nextExp = maxExp;
				}

				if (total_exp < nextExp)
				{
					nextExp -= total_exp;
					break;
				}

				total_exp -= nextExp;
				level++;
			}

			// 必要経験値表示
			afterNextExp.text = nextExp.ToString();

			// 現在のレベル保存
			currentLevel = level;

			// 次のレベル表示
			var nextLevel = currentLevel + 1;
			if (nextLevel >= currentMaxLevel)
			{
				afterNextExpLabel.text = "Lv" + currentMaxLevel + "まで";
			}
			else
			{
				afterNextExpLabel.text = "Lv" + nextLevel + "まで";
			}

			// レベル表示
			afterLevels.SetNumStr(String.Format("{0}/{1}", currentLevel, currentMaxLevel));

			// ゲージ表示
			maxExp = WeaponExpMasterVO.MaxExp(currentLevel, currentMaxLevel);
			// The gauge shows the exp held within the reached level, or none when the materials end
			// exactly on a level-up.
			if (currentLevel == weaponVO.level || total_exp > 0)
			{
				maxExp = maxExp - nextExp;
			}
			else if (currentLevel < currentMaxLevel)
			{
				maxExp = 0;
			}
			WeaponUtil.SetExpSlider(afterExpBar, currentLevel, currentMaxLevel, maxExp);
		}

		/// <summary>
		/// Compares the previewed level with the weapon's own max_level, not with the
		/// evolve-adjusted currentMaxLevel.
		/// </summary>
		public bool IsMaxLevel()
		{
			return currentLevel >= weaponVO.max_level;
		}

		/// <summary>
		/// Total exp_to_combine of the selected materials, or 0 when none are selected.
		/// </summary>
		int Exp
		{
			get
			{
				var total_exp = 0;
				foreach (var materialWeaponVO in materialWeaponVOs)
				{
					total_exp += materialWeaponVO.exp_to_combine;
				}
				return total_exp;
			}
		}
	}
}
