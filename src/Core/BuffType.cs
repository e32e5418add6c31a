/*
 * Sixteen buff kinds valued 0 to 15 in declaration order, so inserting or reordering a member
 * changes every later value.
 */
namespace Core
{
    public enum BuffType
    {
        AttackUp,
        DamageCut,
        Regene,
        Barrier,
        AttrAttackUp,
        DefenseUp,
        AttrDefenseUp,
        DebuffHitUp,
        DebuffAvoidUp,
        CriticalHitUp,
        CriticalDamageUp,
        AddAttr,
        SpRegene,
        ProtectDebuff,
        ProtectAttack,
        ProtectAll,
    }
}
