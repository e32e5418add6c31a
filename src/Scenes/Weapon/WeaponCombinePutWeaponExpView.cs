/*
 * Previews the result of combining the selected materials: the selected count against the cap, the
 * evolve marks, the level cap after evolving, the level reached and the exp still needed. Each
 * refresh runs UpdateEvolves before UpdateNextExp, because evolving raises currentMaxLevel, which
 * the level simulation then uses as its ceiling. currentLevel and currentMaxLevel are public and
 * hold the simulated outcome.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Weapon
{
    public class WeaponCombinePutWeaponExpView : BaseScript
    {
        [SerializeField]
        private WeaponCombineSelectMaterialView selectView;

        [SerializeField]
        private WeaponCombineMaterialWeaponListView materialsView;

        [SerializeField]
        private Number num;

        // 進化可能箇所の表示(進化成功時は進化先まで点灯)
        [SerializeField]
        private List<Image> toEvolveBlanks;

        // レベルの表示(レベルアップ成功時は次のレベルまで点灯)
        [SerializeField]
        private Number toLevel;

        // 進化後のレベル上限
        [SerializeField]
        private Number maxLevel;

        [SerializeField]
        private Image expBar;

        [SerializeField]
        // レベル表示テキスト
        private Text levelText;

        // 次のレベルまでに必要な経験値
        [SerializeField]
        private Text nextExp;

        // 素材選択決定ボタン(次へ's button)
        [SerializeField]
        private Button selectWeaponsButton;

        private WeaponVO weaponVO;

        [HideInInspector]
        public int currentLevel;

        [HideInInspector]
        public int currentMaxLevel;

        private List<WeaponVO> materialWeaponVOs {
            get {
                return materialsView.materialWeaponVOs;
            }
        }

        public void Init(WeaponVO weaponVO, UnityEngine.Events.UnityAction onClickSelectWeaponsButton)
        {
            this.weaponVO = weaponVO;

            this.selectWeaponsButton.SetListener(onClickSelectWeaponsButton);
        }

        public void UpdateWeaponVO(WeaponVO weaponVO)
        {
            this.weaponVO = weaponVO;
        }

        /// <summary>
        /// Resets the level fields from the weapon and then recomputes the whole preview from the
        /// current selection.
        /// </summary>
        public void PutSourceWeapon()
        {
            currentLevel = weaponVO.level;
            currentMaxLevel = weaponVO.max_level;

            toLevel.SetNum(weaponVO.level);
            maxLevel.SetNum(weaponVO.max_level);

            WeaponUtil.ShowEvolves(toEvolveBlanks, weaponVO.evolved_num, weaponVO.max_evolve_num);

            UpdateNum();

            UpdateEvolves();
            UpdateGetExp();
            UpdateNextExp();

            ToggleSelectWeaponsButton(materialWeaponVOs.Count > 0);
        }

        public void RemoveSourceWeapon()
        {
        }

        /// <summary>
        /// canCombine sets the next button's state directly; it does not check the selection
        /// itself.
        /// </summary>
        public void PutMaterialWeapons(bool canCombine = true)
        {
            UpdateNum();
            UpdateEvolves();
            UpdateGetExp();
            UpdateNextExp();
            ToggleSelectWeaponsButton(canCombine);
        }

        public void ResetExp()
        {
            UpdateNum();
            UpdateEvolves();
            UpdateGetExp();
            UpdateNextExp();
            ToggleSelectWeaponsButton(false);
        }

        /// <summary>
        /// Total exp the selection gives: the sum of exp_to_combine over every selected weapon, or
        /// 0 when none is selected.
        /// </summary>
        private int Exp 
        {
            get {
                int t = 0;
                foreach (WeaponVO vo in materialWeaponVOs) {
                    t += vo.exp_to_combine;
                }
                return t;
            }
        }

        /// <summary>
        /// Reflects the simulated level after the selected materials, not the weapon's stored
        /// level.
        /// </summary>
        public bool IsMaxLevel()
        {
            return currentLevel >= currentMaxLevel;
        }

        private void UpdateNum() {
            this.num.SetNumStr(string.Format("{0}/{1}", materialWeaponVOs.Count, selectView.MaxMaterialNum));
        }

        /// <summary>
        /// Each selected weapon with the target's code adds one evolve, capped at max_evolve_num.
        /// The capped count indexes evolve_max_levels, so that array needs more than max_evolve_num
        /// entries. Example: evolved_num 1, two same-code picks and max 4 give eNum 3, with 2 new
        /// marks shown.
        /// </summary>
        private void UpdateEvolves() {
            int eNum = weaponVO.evolved_num;
            foreach (var weapon in materialWeaponVOs)
            {
                if(weapon.code == weaponVO.code)
                {
                    eNum += 1;
                }
            }
            if(eNum > this.weaponVO.max_evolve_num)
            {
                eNum = weaponVO.max_evolve_num;
            }

            currentMaxLevel = weaponVO.evolve_max_levels[eNum];
            maxLevel.SetNum(currentMaxLevel);

            WeaponUtil.ShowEvolves(toEvolveBlanks, eNum, weaponVO.max_evolve_num, eNum - weaponVO.evolved_num);
        }

        private void UpdateGetExp()
        {
        }

        /// <summary>
        /// Spends the material exp level by level until it runs out or the cap is hit. Example:
        /// level 3, exp 40, MaxExp gives 100 at level 3 and 120 at level 4, materials worth 150: 60
        /// fills level 3, leaving 90; level 4 needs 120, so 30 is still required and the level
        /// shown is 4.
        /// </summary>
        private void UpdateNextExp()
        {
            int level = weaponVO.level;
            int required = WeaponExpMasterVO.MaxExp(level, currentMaxLevel) - weaponVO.exp;
            int exp = Exp;
            int nextMaxExp = 0;

            while (exp > 0)
            {
                if(level >= currentMaxLevel)
                {
                    required = 0;
                    break;
                }

                nextMaxExp = WeaponExpMasterVO.MaxExp(level, currentMaxLevel);
                if(level == weaponVO.level)
                {
                    required = nextMaxExp - weaponVO.exp;
                }
                else
                {
                    required = nextMaxExp;
                }

                if(exp < required)
                {
                    required -= exp;
                    break;
                }

                exp -= required;
                level += 1;
            }

            nextExp.text = required.ToString();
            currentLevel = level;
            // Names the next level as the goal, or the current level once the cap is reached.
            levelText.text = "Lv." + (currentLevel + 1) + "まで";
            if(currentLevel == currentMaxLevel)
            {
                levelText.text = "Lv." + currentLevel + "まで";
            }
            
            toLevel.SetNum(currentLevel);

            var nextLevelMaxExp = WeaponExpMasterVO.MaxExp(currentLevel, currentMaxLevel);
            // The bar shows progress within the reached level: its maximum minus what is still
            // required, or empty when the materials were used up exactly on a level-up.
            if(currentLevel == weaponVO.level || exp > 0)
            {
                nextLevelMaxExp -= required;
            }
            else if(currentLevel < currentMaxLevel)
            {
                nextLevelMaxExp = 0;
            }
            WeaponUtil.SetExpSlider(expBar, currentLevel, currentMaxLevel, nextLevelMaxExp);
        }

        private void ToggleSelectWeaponsButton(bool enable)
        {
            selectWeaponsButton.interactable = enable;
        }
    }
}
