/*
 * Catalog defeat states valued 0 to 2: UnAchieve, Achieve, Complete.
 */
namespace Core
{
    public enum CatalogDefeatStatus
    {
        UnAchieve,
        Achieve,
        Complete,
    }
}
