/*
 * Two battle kinds: SOLO is 0 and RAID is 1.
 */
namespace Core
{
    public enum BATTLE_TYPE
    {
        SOLO,
        RAID,
    }
}
