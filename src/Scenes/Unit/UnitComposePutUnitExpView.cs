/*
 * Shows a unit's stats before and after receiving item experience. PutUnit fills the "from" side
 * from the unit data. ChangeExp and ResetExp set the experience to add and call UpdateNextExp,
 * which simulates level-ups to fill the "to" side, the remaining-exp text and the bar. The
 * simulated level is kept in currentLevel, which the item dialog reads to limit how many items can
 * be added. Init must run first, because it supplies the level master table used for the "to"
 * stats.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Core;
using Core.VO;
using Shared;
using UnityEngine.Events;

namespace Scenes.Unit
{
    public class UnitComposePutUnitExpView : BaseScript
    {
        [SerializeField] Number fromLevel;
        [SerializeField] Number fromMaxLevel;
        [SerializeField] Number toLevel;
        [SerializeField] Number toMaxLevel;

        [SerializeField] Number fromHp;
        [SerializeField] Number toHp;

        [SerializeField] Number fromAttack;
        [SerializeField] Number toAttack;

        [SerializeField] Image expBar;

        [SerializeField] Text getExp;
        [SerializeField] Text nextExpLabel;
        [SerializeField] Text nextExp;

        [SerializeField] Button selectItemButton;

        UnitVO unitVO;
        List<UnitLevelMasterVO> levelMasters;

        /// <summary>
        /// Projected level, rewritten by each UpdateNextExp call.
        /// </summary>
        [HideInInspector]
        public int currentLevel;

        /// <summary>
        /// Experience to add. ChangeExp sets it and ResetExp clears it.
        /// </summary>
        int exp = 0;

        public void Init(UnitShowComposeResVO vo, UnityAction onClickSelectItemButton)
        {
            unitVO = vo.unit;
            levelMasters = vo.unit_level_masters;
            selectItemButton.SetListener(onClickSelectItemButton);
            // The button becomes interactable in ChangeExp and is disabled again by ResetExp.
            selectItemButton.SetInteractable(false);
        }

        public void UpdateUnitVO(UnitVO unit)
        {
            unitVO = unit;
        }

        public void PutUnit()
        {
            var vo = unitVO;

            currentLevel = vo.level;

            fromLevel.SetNum(vo.level);
            fromMaxLevel.SetNum(vo.max_level);
            fromHp.SetNum(vo.hp.base_hp);
            fromAttack.SetNum(vo.power.base_power);

            UpdateGetExp();
            UpdateNextExp();
        }

        public void RemoveUnit()
        {
            unitVO = null;
        }

        public void ChangeExp(int exp)
        {
            this.exp = exp;
            UpdateGetExp();
            UpdateNextExp();
            selectItemButton.SetInteractable(true);
        }

        public void ResetExp()
        {
            exp = 0;
            UpdateGetExp();
            UpdateNextExp();
            selectItemButton.SetInteractable(false);
        }
        
        /// <summary>
        /// Compares the projected level, so this turns true as soon as the added experience would
        /// reach the unit's max level.
        /// </summary>
        public bool IsMaxLevel()
        {
            return currentLevel >= unitVO.max_level;
        }

        void UpdateGetExp()
        {
            getExp.text = exp.ToString().Resize(24);
        }

        /// <summary>
        /// Walks levels upward from the unit's current one, subtracting each level's requirement
        /// from the added experience until it runs out or max level is hit. Example: a unit at
        /// level 5 with 30 of 100 exp gets 150 added. Level 5 needs 70, leaving 80. If level 6
        /// needs 120, the 80 falls short with 40 still to go, so the view shows level 6 and next
        /// exp 40.
        /// </summary>
        void UpdateNextExp()
        {
            var unitTmpLevel = unitVO.level;
            // Starting value used when no experience is added: what the unit still needs to leave
            // its current level.
            int currentLevelNextExp = UnitExpMasterVO.MaxExp(unitTmpLevel, unitVO.max_level) - unitVO.exp;

            var tmpExp = exp;
            int nextExpResult = 0;

            while (true)
            {
                if (tmpExp <= 0)
                {
                    break;
                }
                if (unitTmpLevel >= unitVO.max_level)
                {
                    currentLevelNextExp = 0;
                    break;
                }

                nextExpResult = UnitExpMasterVO.MaxExp(unitTmpLevel, unitVO.max_level);
                // Only the starting level has partial progress, so the unit's stored exp is
                // subtracted only there.
                if (unitTmpLevel == unitVO.level)
                {
                    currentLevelNextExp = nextExpResult - unitVO.exp;
                }
                else
                {
                    currentLevelNextExp = nextExpResult;
                }

                if (tmpExp < currentLevelNextExp)
                {
                    currentLevelNextExp -= tmpExp;
                    break;
                }
                tmpExp -= currentLevelNextExp;
                unitTmpLevel += 1;
            }

            // At max level the label is cleared and the remaining exp is shown as 0.
            if (unitTmpLevel != unitVO.max_level)
            {
                nextExpLabel.text = UnitUtil.GetNextExpLabelText(unitTmpLevel + 1);
                nextExp.text = currentLevelNextExp.ToString();
            }
            else
            {
                nextExpLabel.text = string.Empty;
                nextExp.text = "0";
            }

            currentLevel = unitTmpLevel;
            toLevel.SetNum(currentLevel, currentLevel < unitVO.max_level ? 0xFFFFFFFFu : 0xFFFF80FFu);
            toMaxLevel.SetNum(unitVO.max_level);

            var targetLevel = currentLevel < unitVO.max_level ? currentLevel : unitVO.max_level;
            // Expects an entry for targetLevel; List.Find returns null otherwise.
            UnitLevelMasterVO levelMaster = levelMasters.Find(vo => vo.level == targetLevel);

            toHp.SetNum(levelMaster.base_hp, 0xFFFF80FFu);
            toAttack.SetNum(levelMaster.base_power, 0xFFFF80FFu);

            int maxExp = 0;
            // The bar shows the part of the reached level already filled, or none when the
            // materials end exactly on a level-up.
            if (unitTmpLevel == unitVO.level || tmpExp > 0)
            {
                // The filled amount is the level requirement minus what is still needed. With
                // nothing added, this equals the unit's stored exp.
                maxExp = UnitExpMasterVO.MaxExp(unitTmpLevel, unitVO.max_level) - currentLevelNextExp;
            }
            UnitUtil.SetExpSlider(expBar, unitTmpLevel, unitVO.max_level, maxExp);
        }
    }
}
