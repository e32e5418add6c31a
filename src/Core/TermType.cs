namespace Core
{
    /// <summary>
    /// None is no tab selected; a claim-all request always sends one of the others.
    /// </summary>
    public enum TermType
    {
        None,
        Anytime,
        Daily,
        Weekly,
    }
}
