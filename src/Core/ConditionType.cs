namespace Core
{
    /// <summary>
    /// The condition a custom entry still lacks; 0 means none is lacking, so no plate is shown.
    /// </summary>
    public enum ConditionType
    {
        UnitLevel   = 1,
        Other       = 2,
    }
}
