/*
 * Enemy catalog reward states valued 0 to 2: UnAchieve, Achieve, Complete.
 */
namespace Core
{
    public enum CatalogEnemyRewardStatus
    {
        UnAchieve,
        Achieve,
        Complete,
    }
}
