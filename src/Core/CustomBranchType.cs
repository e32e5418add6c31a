namespace Core
{
    /// <summary>
    /// A value n above None shows branch line n - 1.
    /// </summary>
    public enum CustomBranchType
    {
        None = 0,
    }
}
