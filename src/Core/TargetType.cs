/*
 * Target sides: Player is 0 and Enemy is 1.
 */
namespace Core
{
    public enum TargetType
    {
        Player,
        Enemy,
    }
}
