namespace Core
{
    /// <summary>
    /// None is the default, until a server environment is set.
    /// </summary>
    public enum Environment
    {
        None,
        Qa,
    }
}
