/*
 * Room effects of garden objects, valued in declaration order from 0 to 24.
 */
namespace Core
{
    /// <summary>
    /// None is an object without a room effect.
    /// </summary>
    public enum GardenEffectType
    {
        None,
        AttackUp,
        AttributeAttackUp,
        DefenseUp,
        AttributeDefenseUp,
        CriticalRatioUp,
        CriticalDamageUp,
        HpUp,
        /// <summary>
        /// From here to DebuffSuccessUpIfAdvantageAttribute, each name carries the condition under
        /// which its raise applies: advantage attribute, HP low or high, or enemy count low or
        /// high.
        /// </summary>
        DamageUpIfAdvantageAttribute,
        AttackUpIfHpLow,
        AttackUpIfHpHigh,
        DebuffSuccessUpIfHpLow,
        DebuffSuccessUpIfHpHigh,
        DefenseUpIfHpLow,
        DefenseUpIfHpHigh,
        AttackUpIfEnemyNumLow,
        AttackUpIfEnemyNumHigh,
        DebuffSuccessUpIfEnemyNumLow,
        DebuffSuccessUpIfEnemyNumHigh,
        DefenseUpIfEnemyNumLow,
        DefenseUpIfEnemyNumHigh,
        DebuffSuccessUpIfAdvantageAttribute,
        ItemDropUp,
        RareItemDropUp,
        RankPointUp,
    }
}
