/*
 * Selection cursor styles: None is 0, Circle is 1 and FixCircle is 2.
 */
namespace Core
{
    public enum SelectCursorType
    {
        None,
        Circle,
        FixCircle,
    }
}
