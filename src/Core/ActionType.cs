namespace Core
{
    /// <summary>
    /// Kind of a sub action in a turn result. Buff kinds come first, then attack and heal, then
    /// debuff kinds, then cure and dispel, in the order of BuffType and DebuffType.
    /// </summary>
    public enum ActionType
    {
        PowerUp,
        DamageCut,
        Regene,
        Barrier,
        AttributeAttackUp,
        DefenseUp,
        AttributeDefenseUp,
        DebuffSuccessUp,
        DebuffResisterUp,
        CriticalRatioUp,
        CriticalDamageUp,
        AdvantageAttribute,
        DrawOne,
        Meditation,
        ProtectDebuff,
        ProtectAttack,
        ProtectAll,
        Attack,
        Heal,
        PowerDown,
        AttributeAttackDown,
        DamageDown,
        DefenseDown,
        AttributeDefenseDown,
        CriticalRatioDown,
        CriticalDamageDown,
        DebuffSuccessDown,
        DebuffResisterDown,
        Poison,
        DisableAdvantageAttribute,
        SpDown,
        SpDot,
        SpDisable,
        Dark,
        Confuse,
        Curse,
        Targeting,
        Cure,
        Dispel,
    }
}
