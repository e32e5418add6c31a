/*
 * Renders a custom's effects: an avatar title, a battle ability and the stat gains it grants. Init
 * hides the avatar, ability and status groups, then each helper turns on only what the VO
 * supplies. The status group becomes visible only when SetNumberGroup runs for at least one stat.
 * Values show as plain numbers for additive power-ups, and as a whole part and a last-digit part
 * for multiplicative ones, with plus or percent marks toggled to match.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Unit
{
    public class UnitCustomStatusView : BaseScript
    {
        /// <summary>
        /// These are the outer groups. Init hides all three on every call, so nothing from a
        /// previous custom stays visible unless the new VO turns it on.
        /// </summary>
        [SerializeField] GameObject avatarGroupGO;
        [SerializeField] GameObject abilityGroupGO;
        [SerializeField] GameObject statusGroupGO;

        [SerializeField] Image avatarIcon;
        [SerializeField] Text avatarName;

        /// <summary>
        /// These are the per-stat rows, plus parent rows for SP and defense. Each row is shown only
        /// when its value is above 0.
        /// </summary>
        [SerializeField] GameObject hpGroup;
        [SerializeField] GameObject powerGroup;
        [SerializeField] GameObject spGroup;
        [SerializeField] GameObject minSpGroup;
        [SerializeField] GameObject maxSpGroup;
        [SerializeField] GameObject defenseGroup;
        [SerializeField] GameObject defenseRedGroup;
        [SerializeField] GameObject defenseBlueGroup;
        [SerializeField] GameObject defenseGreenGroup;
        [SerializeField] GameObject criticalRatioGroup;
        [SerializeField] GameObject criticalDamageGroup;

        /// <summary>
        /// Each stat has an integer-part Number and a decimal-part Number; the decimal part is
        /// turned on only for multiplicative power-ups.
        /// </summary>
        [SerializeField] Number unitHp;
        [SerializeField] Number unitHpDecimal;
        [SerializeField] Number unitPower;
        [SerializeField] Number unitPowerDecimal;
        [SerializeField] Number minSp;
        [SerializeField] Number minSpDecimal;
        [SerializeField] Number maxSp;
        [SerializeField] Number maxSpDecimal;
        [SerializeField] Number defenseRed;
        [SerializeField] Number defenseRedDecimal;
        [SerializeField] Number defenseBlue;
        [SerializeField] Number defenseBlueDecimal;
        [SerializeField] Number defenseGreen;
        [SerializeField] Number defenseGreenDecimal;
        [SerializeField] Number criticalRatio;
        [SerializeField] Number criticalRatioDecimal;
        [SerializeField] Number criticalDamage;
        [SerializeField] Number criticalDamageDecimal;

        [SerializeField] Text abilityName;
        [SerializeField] Text abilityDescription;

        /// <summary>
        /// These are the marks shown beside values: plusGOs for Addition and percentGOs for
        /// Multiplication.
        /// </summary>
        [SerializeField] List<GameObject> plusGOs;
        [SerializeField] List<GameObject> percentGOs;

        public void Init(UnitCustomMasterVO vo, SceneAssets assets)
        {
            avatarGroupGO.SetActive(false);
            abilityGroupGO.SetActive(false);
            statusGroupGO.SetActive(false);
            // The helpers run after the hiding above because each one only switches groups on.
            ShowAvatarDetail(vo.title, assets);
            SetPowerUpType(vo.power_up_type);
            ShowAbilityDetail(vo.battle_ability);
            ShowStatus(vo);
        }

        private void ShowAvatarDetail(TitleVO title, SceneAssets assets)
        {
            // A null title, or a code of 0 or less, leaves the avatar group hidden.
            if (title == null || title.code <= 0) return;
            avatarGroupGO.SetActive(true);
            avatarIcon.sprite = assets.Find<Sprite>(title.icon_path);
            avatarName.text = title.name;
        }

        private void SetPowerUpType(PowerUpType power_up_type)
        {
            // Both sets are hidden first, so any type other than these two cases shows no mark.
            plusGOs.ForEach(go => go.SetActive(false));
            percentGOs.ForEach(go => go.SetActive(false));
            switch (power_up_type)
            {
                case PowerUpType.Addition:
                    plusGOs.ForEach(go => go.SetActive(true));
                    break;
                case PowerUpType.Multiplication:
                    percentGOs.ForEach(go => go.SetActive(true));
                    break;
            }
        }

        private void ShowStatus(UnitCustomMasterVO vo)
        {
            // A value of 0 or less hides its row and skips SetNumberGroup.
            if (vo.hp_value > 0)
            {
                hpGroup.SetActive(true);
                SetNumberGroup(vo.power_up_type, vo.hp_value, unitHp, unitHpDecimal);
            }
            else
            {
                hpGroup.SetActive(false);
            }

            if (vo.power_value > 0)
            {
                powerGroup.SetActive(true);
                SetNumberGroup(vo.power_up_type, vo.power_value, unitPower, unitPowerDecimal);
            }
            else
            {
                powerGroup.SetActive(false);
            }

            // The SP parent row shows when either bound is positive, and each bound then decides
            // its own sub-row. For example, min 0 and max 5 shows only the max sub-row.
            if (vo.sp_min_value > 0 || vo.sp_max_value > 0)
            {
                spGroup.SetActive(true);
                if (vo.sp_min_value > 0)
                {
                    minSpGroup.SetActive(true);
                    SetNumberGroup(vo.power_up_type, vo.sp_min_value, minSp, minSpDecimal);
                }
                else
                {
                    minSpGroup.SetActive(false);
                }

                if (vo.sp_max_value > 0)
                {
                    maxSpGroup.SetActive(true);
                    SetNumberGroup(vo.power_up_type, vo.sp_max_value, maxSp, maxSpDecimal);
                }
                else
                {
                    maxSpGroup.SetActive(false);
                }
            }
            else
            {
                spGroup.SetActive(false);
            }

            // Defense works like SP: the parent row shows if any of red, blue or green is
            // positive, and each of them toggles its own sub-row.
            if (vo.defense_red_value > 0 ||
                vo.defense_blue_value > 0 ||
                vo.defense_green_value > 0)
            {
                defenseGroup.SetActive(true);
                if (vo.defense_red_value > 0)
                {
                    defenseRedGroup.SetActive(true);
                    SetNumberGroup(vo.power_up_type, vo.defense_red_value, defenseRed, defenseRedDecimal);
                }
                else
                {
                    defenseRedGroup.SetActive(false);
                }

                if (vo.defense_blue_value > 0)
                {
                    defenseBlueGroup.SetActive(true);
                    SetNumberGroup(vo.power_up_type, vo.defense_blue_value, defenseBlue, defenseBlueDecimal);
                }
                else
                {
                    defenseBlueGroup.SetActive(false);
                }

                if (vo.defense_green_value > 0)
                {
                    defenseGreenGroup.SetActive(true);
                    SetNumberGroup(vo.power_up_type, vo.defense_green_value, defenseGreen, defenseGreenDecimal);
                }
                else
                {
                    defenseGreenGroup.SetActive(false);
                }
            }
            else
            {
                defenseGroup.SetActive(false);
            }

            if (vo.critical_ratio_value > 0)
            {
                criticalRatioGroup.SetActive(true);
                SetNumberGroup(vo.power_up_type, vo.critical_ratio_value, criticalRatio, criticalRatioDecimal);
            }
            else
            {
                criticalRatioGroup.SetActive(false);
            }

            if (vo.critical_damage_value > 0)
            {
                criticalDamageGroup.SetActive(true);
                SetNumberGroup(vo.power_up_type, vo.critical_damage_value, criticalDamage, criticalDamageDecimal);
            }
            else
            {
                criticalDamageGroup.SetActive(false);
            }
        }

        private void SetNumberGroup(PowerUpType power_up_type, int value, Number intPartNumber, Number decimalPartNumber)
        {
            // This also turns on the outer status group, so any positive stat makes it visible.
            statusGroupGO.SetActive(true);
            intPartNumber.SetActive(true);
            // Any other power-up type turns the integer Number on without setting its value.
            switch (power_up_type)
            {
                case PowerUpType.Addition:
                    intPartNumber.SetNum(value, 0xffffffff);
                    // Additive values show whole, with the decimal part hidden.
                    decimalPartNumber.SetActive(false);
                    break;
                case PowerUpType.Multiplication:
                    // The value is split at its last digit: 125 gives 12 and 5, and 30 gives 3 and
                    // 0. Only positive values reach here, so both parts are non-negative.
                    var integer = value / 10;
                    intPartNumber.SetNum(integer, 0xffffffff);
                    var decimalPart = value - integer * 10;
                    decimalPartNumber.SetActive(true);
                    decimalPartNumber.SetNum(decimalPart, 0xffffffff);
                    break;
            }
        }

        private void ShowAbilityDetail(UnitAbilityVO unitAbilityVO)
        {
            // The ability group shows only when the VO exists and both its name and description
            // are non-empty.
            if (unitAbilityVO == null
                || string.IsNullOrEmpty(unitAbilityVO.name)
                || string.IsNullOrEmpty(unitAbilityVO.description))
            {
                return;
            }

            abilityGroupGO.SetActive(true);
            abilityName.text = unitAbilityVO.name;
            abilityDescription.text = unitAbilityVO.description;
        }
    }
}
