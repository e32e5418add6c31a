namespace Core
{
    /// <summary>
    /// Apart from Other, the value is the index into the custom icon lists.
    /// </summary>
    public enum CustomType
    {
        Avatar,
        BattleSkill,
        Hassyo,
        Other,
    }
}
