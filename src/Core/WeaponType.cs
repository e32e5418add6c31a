namespace Core
{
    /// <summary>
    /// Sword to Heal are the weapon of a unit or weapon, with 0 as none. SWORD to HEAL are the
    /// same kinds counted from 0, the index into the six weapon filter flags.
    /// </summary>
    public enum WeaponType
    {
        None    = 0,
        Sword   = 1,
        Spear   = 2,
        Axe     = 3,
        Bow     = 4,
        Magic   = 5,
        Heal    = 6,

        SWORD   = 0,
        SPEAR   = 1,
        AXE     = 2,
        BOW     = 3,
        MAGIC   = 4,
        HEAL    = 5,
    }
}
