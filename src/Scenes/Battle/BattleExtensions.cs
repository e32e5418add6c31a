/*
 * Maps buff and debuff enum values to Japanese display text for the battle scene. The Info methods
 * give a short name and the Detail methods give a one-sentence explanation. All four are stateless
 * extension methods on Core.BuffType or Core.DebuffType, so callers write buffType.GetBuffInfo()
 * in any order and from anywhere. Any value without a case, including a number cast to the enum
 * that has no named member, reaches the default branch and yields an empty string instead of an
 * exception, so the UI showing this text must cope with blank labels.
 */
namespace Scenes.Battle {
    /// <summary>
    /// The class must be static and non-nested for the "this" parameters below to work as extension
    /// methods.
    /// </summary>
    public static class BattleExtensions {
        /// <summary>
        /// Short buff label, for example AttackUp gives the text for "attack up". It covers sixteen
        /// buff kinds, and GetBuffDetail covers the same sixteen, so a new buff kind needs a case
        /// in both methods to get both a name and an explanation.
        /// </summary>
        public static string GetBuffInfo(this Core.BuffType buff_type) {
            // Each case returns directly, so no break is needed and exactly one string comes back
            // per call.
            switch (buff_type) {
                case Core.BuffType.AttackUp: {
                    return "攻撃力増加";
                }
                case Core.BuffType.DamageCut: {
                    return "ダメージ軽減";
                }
                case Core.BuffType.Regene: {
                    return "自然治癒";
                }
                case Core.BuffType.Barrier: {
                    return "守護障壁";
                }
                case Core.BuffType.AttrAttackUp: {
                    return "相克攻撃力増加";
                }
                case Core.BuffType.DefenseUp: {
                    return "防御力増加";
                }
                case Core.BuffType.AttrDefenseUp: {
                    return "属性耐性増加";
                }
                case Core.BuffType.DebuffHitUp: {
                    return "状態異常成功率増加";
                }
                case Core.BuffType.DebuffAvoidUp: {
                    return "状態異常回避率増加";
                }
                case Core.BuffType.CriticalHitUp: {
                    return "会心率増加";
                }
                case Core.BuffType.CriticalDamageUp: {
                    return "会心威力増加";
                }
                case Core.BuffType.AddAttr: {
                    return "特攻付与";
                }
                case Core.BuffType.SpRegene: {
                    return "精神統一";
                }
                case Core.BuffType.ProtectDebuff: {
                    return "状態異常予防";
                }
                case Core.BuffType.ProtectAttack: {
                    return "攻撃回避";
                }
                case Core.BuffType.ProtectAll: {
                    return "絶対無敵";
                }
                // An enum member added to Core.BuffType without a case here falls through to this
                // branch and shows as an empty label.
                default: {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Longer explanation for a buff, usually the label's effect phrased as a sentence. For
        /// example, Barrier's text says damage is nullified up to a fixed amount, and ProtectAll's
        /// says both damage and status effects are nullified.
        /// </summary>
        public static string GetBuffDetail(this Core.BuffType buff_type) {
            switch (buff_type) {
                case Core.BuffType.AttackUp: {
                    return "攻撃力が増加します";
                }
                case Core.BuffType.DamageCut: {
                    return "ダメージを軽減します";
                }
                case Core.BuffType.Regene: {
                    return "継続的にHPが回復します";
                }
                case Core.BuffType.Barrier: {
                    return "一定値までダメージを無効化します";
                }
                case Core.BuffType.AttrAttackUp: {
                    return "有利属性に対する攻撃力が増加します";
                }
                case Core.BuffType.DefenseUp: {
                    return "受けるダメージが減少します";
                }
                case Core.BuffType.AttrDefenseUp: {
                    return "特定の属性ダメージを軽減します";
                }
                case Core.BuffType.DebuffHitUp: {
                    return "状態異常を与える確率が増加します";
                }
                case Core.BuffType.DebuffAvoidUp: {
                    return "状態異常を受ける確率が減少します";
                }
                case Core.BuffType.CriticalHitUp: {
                    return "会心の発生確率が増加します";
                }
                case Core.BuffType.CriticalDamageUp: {
                    return "会心発生時のダメージが増加します";
                }
                case Core.BuffType.AddAttr: {
                    return "有利な属性に与えるダメージが増加します";
                }
                case Core.BuffType.SpRegene: {
                    return "毎ターン霊珠が増加します";
                }
                case Core.BuffType.ProtectDebuff: {
                    return "状態異常を無効化します";
                }
                case Core.BuffType.ProtectAttack: {
                    return "ダメージを無効化します";
                }
                case Core.BuffType.ProtectAll: {
                    return "ダメージと状態異常を無効化します";
                }
                // The same empty-string fallback as GetBuffInfo, so an unlisted buff has neither a
                // name nor an explanation.
                default: {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Short debuff label covering eighteen debuff kinds. The member names, including
        /// AttrDeffenseDown and DebufAvoidDown, are written exactly as this switch references them
        /// from Core.DebuffType.
        /// </summary>
        public static string GetDebuffInfo(this Core.DebuffType debuff_type) {
            switch (debuff_type) {
                case Core.DebuffType.AttackDown: {
                    return "攻撃力低下";
                }
                case Core.DebuffType.AttrAttackDown: {
                    return "相克攻撃力低下";
                }
                case Core.DebuffType.DamageDown: {
                    return "ダメージ減少";
                }
                case Core.DebuffType.DefenseDown: {
                    return "防御力低下";
                }
                case Core.DebuffType.AttrDeffenseDown: {
                    return "属性耐性低下";
                }
                case Core.DebuffType.CriticalHitDown: {
                    return "会心発生率低下";
                }
                case Core.DebuffType.CriticalDamageDown: {
                    return "会心威力低下";
                }
                case Core.DebuffType.DebuffHitDown: {
                    return "状態異常成功率低下";
                }
                case Core.DebuffType.DebufAvoidDown: {
                    return "状態異常回避率低下";
                }
                case Core.DebuffType.Poison: {
                    return "瘴毒";
                }
                case Core.DebuffType.AttrInvalidate: {
                    return "相克無効";
                }
                case Core.DebuffType.SpDown: {
                    return "霊珠増加量減少";
                }
                case Core.DebuffType.SpPoison: {
                    return "霊珠放散";
                }
                case Core.DebuffType.SpDisable: {
                    return "奥義封印";
                }
                case Core.DebuffType.Dark: {
                    return "暗闇";
                }
                case Core.DebuffType.Confuse: {
                    return "混乱";
                }
                case Core.DebuffType.Curse: {
                    return "呪縛";
                }
                case Core.DebuffType.HateUp: {
                    return "集中攻撃";
                }
                // Unlisted debuff values give an empty label, just as unlisted buffs do.
                default: {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Explanation sentence for each of the same eighteen debuffs. For example, HateUp's text
        /// says the unit becomes the priority target of enemy attacks, and Curse's says the unit
        /// takes damage at a fixed chance whenever it acts.
        /// </summary>
        public static string GetDebuffDetail(this Core.DebuffType debuff_type) {
            switch (debuff_type) {
                case Core.DebuffType.AttackDown: {
                    return "攻撃力が減少します";
                }
                case Core.DebuffType.AttrAttackDown: {
                    return "有利な属性に与えるダメージが減少します";
                }
                case Core.DebuffType.DamageDown: {
                    return "与えるダメージが減少します";
                }
                case Core.DebuffType.DefenseDown: {
                    return "防御力が減少します";
                }
                case Core.DebuffType.AttrDeffenseDown: {
                    return "属性の防御力が減少します";
                }
                case Core.DebuffType.CriticalHitDown: {
                    return "会心の発生確率が低下します";
                }
                case Core.DebuffType.CriticalDamageDown: {
                    return "会心発生時のダメージが低下します";
                }
                case Core.DebuffType.DebuffHitDown: {
                    return "状態異常を与える確率が低下します";
                }
                case Core.DebuffType.DebufAvoidDown: {
                    return "状態異常を受ける確率が低下します";
                }
                case Core.DebuffType.Poison: {
                    return "継続的にダメージを受けます";
                }
                case Core.DebuffType.AttrInvalidate: {
                    return "有利属性による効果を無効化します";
                }
                case Core.DebuffType.SpDown: {
                    return "霊珠の増加量が減少します";
                }
                case Core.DebuffType.SpPoison: {
                    return "継続的に霊珠が減少します";
                }
                case Core.DebuffType.SpDisable: {
                    return "奥義を使用できなくなります";
                }
                case Core.DebuffType.Dark: {
                    return "全ての攻撃の命中率が低下します";
                }
                case Core.DebuffType.Confuse: {
                    return "混乱";
                }
                case Core.DebuffType.Curse: {
                    return "行動時に一定確率でダメージを受けます";
                }
                case Core.DebuffType.HateUp: {
                    return "優先的に敵の攻撃のターゲットにされます";
                }
                // Any value not listed returns an empty explanation.
                default: {
                    return string.Empty;
                }
            }
        }
    }
}
