namespace Core
{
    /// <summary>
    /// Icon lists and the auto-organize flags are indexed by these values (1 red, 2 blue, 3 green),
    /// and 0 is no attribute.
    /// </summary>
    public enum AttrType
    {
        None    = 0,
        Red     = 1,
        Blue    = 2,
        Green   = 3,
    }
}
