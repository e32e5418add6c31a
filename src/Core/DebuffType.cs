/*
 * Eighteen debuff kinds valued 0 to 17 in declaration order, so inserting or reordering a member
 * shifts every later value.
 */
namespace Core
{
    public enum DebuffType
    {
        AttackDown,
        AttrAttackDown,
        DamageDown,
        DefenseDown,
        AttrDeffenseDown,
        CriticalHitDown,
        CriticalDamageDown,
        DebuffHitDown,
        DebufAvoidDown,
        Poison,
        AttrInvalidate,
        SpDown,
        SpPoison,
        SpDisable,
        Dark,
        Confuse,
        Curse,
        HateUp,
    }
}
