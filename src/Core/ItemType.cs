namespace Core
{
    /// <summary>
    /// None is an untyped item.
    /// </summary>
    public enum ItemType
    {
        None,
        UnitExp,
        UnitExpRock,
        UnitExpScissors,
        UnitExpPaper,
        Ap,
        Rp,
        WeaponEnhance,
        WeaponEnhanceGuard,
        DungeonSkipTicket,
        Evolve,
        UnitPiece,
        EventItem,
    }
}
