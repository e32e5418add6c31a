/*
 * Two story kinds: Main is 0 and Event is 1.
 */
namespace Core
{
    public enum StoryType
    {
        Main,
        Event,
    }
}
