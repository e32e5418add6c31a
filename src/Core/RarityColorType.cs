/*
 * Three rarity colours valued 0 to 2: Bronze, Silver, Gold.
 */
namespace Core
{
    public enum RarityColorType
    {
        Bronze,
        Silver,
        Gold,
    }
}
