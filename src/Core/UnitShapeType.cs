/*
 * An enum with no members; its default value is 0, though no name maps to it.
 */
namespace Core
{
    public enum UnitShapeType
    {
    }
}
