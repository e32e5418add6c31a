/*
 * Totals the effects of a set of garden objects for the effect dialog. Each Update call adds one
 * object's effect_value to the matching stat field. Conditional effects and enhancements add a
 * text line to descriptions instead of a number. The totals only grow, so the dialog builds a
 * fresh instance for each garden. The values are stored in tenths of a percent and scaled by 0.1
 * when they are shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Scenes.Garden
{
	/// <summary>
	/// 効果値(GardenEffectDialog用)
	/// </summary>
	public class EffectValues
	{
		//部屋効果用のやつ
		public int hp;
		public int exp;
		public int attack;
		public int defence;
		public int critical_rate;
		public int critical_damage;
		public int attr_attack_r;
		public int attr_attack_b;
		public int attr_attack_g;
		public int attr_defence_r;
		public int attr_defence_b;
		public int attr_defence_g;

		/// <summary>
		/// One line per effect that has no stat field, in the order Update saw the objects; each
		/// reads label, " +", value × 0.1 and "%", so 25 becomes "+2.5%".
		/// </summary>
		public List<string> descriptions;

		public EffectValues()
		{
			descriptions = new List<string>();
		}

		/// <summary>
		/// 値の更新
		/// </summary>
		/// <param name="vo"></param>
		public void Update(GardenObjectVO vo)
		{
			// Stat effects add effect_value to one total. The attribute variants pick a colour
			// field by effected_attribute_type, and an attribute other than Red, Blue or Green
			// adds nothing.
			switch (vo.effect_type)
			{
				case GardenEffectType.AttackUp:
					attack += vo.effect_value;
					break;
				case GardenEffectType.AttributeAttackUp:
					switch (vo.effected_attribute_type)
					{
						case AttrType.Red: attr_attack_r += vo.effect_value; break;
						case AttrType.Blue: attr_attack_b += vo.effect_value; break;
						case AttrType.Green: attr_attack_g += vo.effect_value; break;
					}
					break;
				case GardenEffectType.DefenseUp:
					defence += vo.effect_value;
					break;
				case GardenEffectType.AttributeDefenseUp:
					switch (vo.effected_attribute_type)
					{
						case AttrType.Red: attr_defence_r += vo.effect_value; break;
						case AttrType.Blue: attr_defence_b += vo.effect_value; break;
						case AttrType.Green: attr_defence_g += vo.effect_value; break;
					}
					break;
				case GardenEffectType.CriticalRatioUp:
					critical_rate += vo.effect_value;
					break;
				case GardenEffectType.CriticalDamageUp:
					critical_damage += vo.effect_value;
					break;
				case GardenEffectType.HpUp:
					hp += vo.effect_value;
					break;
				case GardenEffectType.DamageUpIfAdvantageAttribute:
				case GardenEffectType.AttackUpIfHpLow:
				case GardenEffectType.AttackUpIfHpHigh:
				case GardenEffectType.DebuffSuccessUpIfHpLow:
				case GardenEffectType.DebuffSuccessUpIfHpHigh:
				case GardenEffectType.DefenseUpIfHpLow:
				case GardenEffectType.DefenseUpIfHpHigh:
				case GardenEffectType.AttackUpIfEnemyNumLow:
				case GardenEffectType.AttackUpIfEnemyNumHigh:
				case GardenEffectType.DebuffSuccessUpIfEnemyNumLow:
				case GardenEffectType.DebuffSuccessUpIfEnemyNumHigh:
				case GardenEffectType.DefenseUpIfEnemyNumLow:
				case GardenEffectType.DefenseUpIfEnemyNumHigh:
				case GardenEffectType.DebuffSuccessUpIfAdvantageAttribute:
				case GardenEffectType.ItemDropUp:
				case GardenEffectType.RareItemDropUp:
				case GardenEffectType.RankPointUp:
					// Upgradable objects show enhancement_effect_ratio; every other object type
					// shows effect_value.
					if (vo.garden_object_type == GardenObjectType.Upgradable)
					{
						descriptions.Add(vo.enhancement_label + " +" + vo.enhancement_effect_ratio * 0.1f + "%");
					}
					else
					{
						descriptions.Add(vo.enhancement_label + " +" + vo.effect_value * 0.1f + "%");
					}
					break;
			}
			// This switch runs apart from the first one, so a single object can add both a stat
			// and a line. Here Generatable objects also use the ratio.
			switch (vo.enhancement_type)
			{
				case GardenEnhancementType.StaminaSpeedUp:
				case GardenEnhancementType.ExpItemUpAll:
				case GardenEnhancementType.ExpItemUpRed:
				case GardenEnhancementType.ExpItemUpBlue:
				case GardenEnhancementType.ExpItemUpGreen:
				case GardenEnhancementType.RankExpUp:
					if (vo.garden_object_type == GardenObjectType.Upgradable || vo.garden_object_type == GardenObjectType.Generatable)
					{
						descriptions.Add(vo.enhancement_label + " +" + vo.enhancement_effect_ratio * 0.1f + "%");
					}
					else
					{
						descriptions.Add(vo.enhancement_label + " +" + vo.effect_value * 0.1f + "%");
					}
					break;
			}
		}
	}
}
