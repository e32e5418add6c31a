namespace Core
{
    /// <summary>
    /// A unit's role icon. The values index the frame, background colour and number colour lists
    /// (0 to 4), whose first entry is the plain one.
    /// </summary>
    public enum IconType
    {
        None = 0,
        Attack = 1,
        Heal = 2,
        Buff = 3,
        Debuff = 4,
    }
}
