namespace Core
{
    /// <summary>
    /// 0 is a unit in no deck.
    /// </summary>
    public enum DeckStatus
    {
        MainUnit    = 1,
        SubUnit     = 2,
    }
}
