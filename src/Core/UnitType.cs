/*
 * Unit sides: None is the default 0, Ally is 1 and Enemy is 2.
 */
namespace Core
{
    public enum UnitType
    {
        None,
        Ally,
        Enemy,
    }
}
