namespace Core
{
    /// <summary>
    /// Sword to Heal are the weapon of a unit or weapon, with 0 as none.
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
    }
}
