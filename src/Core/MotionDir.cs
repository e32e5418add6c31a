/*
 * Two directions for a motion: Left is 0 and Right is 1.
 */
namespace Core
{
    public enum MotionDir
    {
        Left,
        Right,
    }
}
