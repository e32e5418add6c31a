/*
 * Holds one texture for each buff and debuff type and maps a BuffInfo or DebuffInfo to it by type
 * alone. The textures are public fields, filled in the inspector or by other code; an unset field
 * makes the lookup return null. GetBuffIcon covers 16 BuffType cases and GetDebuffIcon 18
 * DebuffType cases, one texture each. Any other type value is logged as an error and returns null,
 * and BuffIcon.Init assigns the result straight to its RawImage.
 */
using Core;
using Core.Battle.Message;
using UnityEngine;

namespace Scenes.Battle
{
    public class BuffIconAsset : MonoBehaviour
    {
        /// <summary>
        /// The 16 buff textures; each one is returned by exactly one case in GetBuffIcon, and its
        /// trailing label names the effect.
        /// </summary>
        public Texture2D icon_attack_up;               // 000:攻撃力アップ
        public Texture2D icon_damage_cut;              // 001:被ダメージ軽減
        public Texture2D icon_regene;                  // 002:体力回復
        public Texture2D icon_barrier;                 // 003:バリア
        public Texture2D icon_attr_attack_up;          // 004:属性攻撃力アップ
        public Texture2D icon_defense_up;              // 005:防御力アップ
        public Texture2D icon_attr_defense_up;         // 006:属性防御力アップ
        public Texture2D icon_debuff_hit_up;           // 007:弱体命中アップ
        public Texture2D icon_debuff_avoid_up;         // 008:弱体回避アップ
        public Texture2D icon_critical_hit_up;         // 009:会心確率アップ
        public Texture2D icon_critical_damage_up;      // 010:会心攻撃力アップ
        public Texture2D icon_add_attr;                // 011:付与属性
        public Texture2D icon_sp_regene;               // 012:SP回復
        public Texture2D icon_protect_debuff;          // 013:弱体無効
        public Texture2D icon_protect_attack;          // 014:被暴走攻撃セット空振り
        public Texture2D icon_protect_all;             // 015:被ダメージ＆異常全無効

        /// <summary>
        /// The 18 debuff textures; each one is returned by exactly one case in GetDebuffIcon. Their
        /// numbered labels start again at 001.
        /// </summary>
        public Texture2D icon_attack_down;             // 001:攻撃力ダウン
        public Texture2D icon_attr_attack_down;        // 002:属性攻撃力ダウン
        public Texture2D icon_damage_down;             // 003:被ダメージアップ
        public Texture2D icon_defense_down;            // 004:防御力ダウン
        public Texture2D icon_attr_defense_down;       // 005:属性防御力ダウン
        public Texture2D icon_critical_hit_down;       // 006:会心確率ダウン
        public Texture2D icon_critical_damage_down;    // 007:会心攻撃力ダウン
        public Texture2D icon_debuff_hit_down;         // 008:弱体命中ダウン
        public Texture2D icon_debuff_avoid_down;       // 009:弱体回避ダウン
        public Texture2D icon_poison;                  // 010:毒
        public Texture2D icon_attr_invalidate;         // 011:属性発動不可
        public Texture2D icon_sp_down;                 // 012:SP減少
        public Texture2D icon_sp_poison;               // 013:スピリットゲージ毒
        public Texture2D icon_sp_invalidate;           // 014:スピリットスキル不可
        public Texture2D icon_dark;                    // 015:暗闇
        public Texture2D icon_confuse;                 // 016:混乱
        public Texture2D icon_curse;                   // 017:呪い
        public Texture2D icon_hate_up;                 // 018:ヘイトアップ

        /// <summary>
        /// Reads only buff.type, so buff must not be null; no other BuffInfo field affects the
        /// icon.
        /// </summary>
        public Texture2D GetBuffIcon(BuffInfo buff)
        {
            switch (buff.type) {
                case BuffType.AttackUp:
                    return icon_attack_up;
                case BuffType.DamageCut:
                    return icon_damage_cut;
                case BuffType.Regene:
                    return icon_regene;
                case BuffType.Barrier:
                    return icon_barrier;
                case BuffType.AttrAttackUp:
                    return icon_attr_attack_up;
                case BuffType.DefenseUp:
                    return icon_defense_up;
                case BuffType.AttrDefenseUp:
                    return icon_attr_defense_up;
                case BuffType.DebuffHitUp:
                    return icon_debuff_hit_up;
                case BuffType.DebuffAvoidUp:
                    return icon_debuff_avoid_up;
                case BuffType.CriticalHitUp:
                    return icon_critical_hit_up;
                case BuffType.CriticalDamageUp:
                    return icon_critical_damage_up;
                case BuffType.AddAttr:
                    return icon_add_attr;
                case BuffType.SpRegene:
                    return icon_sp_regene;
                case BuffType.ProtectDebuff:
                    return icon_protect_debuff;
                case BuffType.ProtectAttack:
                    return icon_protect_attack;
                case BuffType.ProtectAll:
                    return icon_protect_all;
                // Reached by any BuffType value not listed above, such as an integer cast to the
                // enum; the null return goes to the caller unchanged.
                default:
                    UnityEngine.Debug.LogError("invalid buff type: " + buff.type);
                    return null;
            }
        }

        /// <summary>
        /// Same lookup for debuffs, reading only debuff.type.
        /// </summary>
        public Texture2D GetDebuffIcon(DebuffInfo debuff)
        {
            switch (debuff.type) {
                case DebuffType.AttackDown:
                    return icon_attack_down;
                case DebuffType.AttrAttackDown:
                    return icon_attr_attack_down;
                case DebuffType.DamageDown:
                    return icon_damage_down;
                case DebuffType.DefenseDown:
                    return icon_defense_down;
                case DebuffType.AttrDeffenseDown:
                    return icon_attr_defense_down;
                case DebuffType.CriticalHitDown:
                    return icon_critical_hit_down;
                case DebuffType.CriticalDamageDown:
                    return icon_critical_damage_down;
                case DebuffType.DebuffHitDown:
                    return icon_debuff_hit_down;
                case DebuffType.DebufAvoidDown:
                    return icon_debuff_avoid_down;
                case DebuffType.Poison:
                    return icon_poison;
                case DebuffType.AttrInvalidate:
                    return icon_attr_invalidate;
                case DebuffType.SpDown:
                    return icon_sp_down;
                case DebuffType.SpPoison:
                    return icon_sp_poison;
                // SpDisable returns icon_sp_invalidate; the enum member and field names differ
                // here.
                case DebuffType.SpDisable:
                    return icon_sp_invalidate;
                case DebuffType.Dark:
                    return icon_dark;
                case DebuffType.Confuse:
                    return icon_confuse;
                case DebuffType.Curse:
                    return icon_curse;
                case DebuffType.HateUp:
                    return icon_hate_up;
                // Any unlisted DebuffType value is logged and returns null, as in GetBuffIcon.
                default:
                    UnityEngine.Debug.LogError("invalid debuff type: " + debuff.type);
                    return null;
            }
        }
    }
}
