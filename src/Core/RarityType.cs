namespace Core
{
    /// <summary>
    /// The value is the number of stars and rises with the rarity; None and Null (no rarity, e.g.
    /// a unit not owned before a draw) are 0. The unit names (Normal to SSRare) and the other
    /// names (Common to Legend) share one scale.
    /// </summary>
    public enum RarityType
    {
        None    = 0,
        Null    = 0,
        Normal  = 1,
        Common  = 1,
        Rare    = 2,
        SRare   = 3,
        Epic    = 3,
        SSRare  = 4,
        Legend  = 5,
    }
}
