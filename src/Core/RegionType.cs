/*
 * Region kinds valued 0 to 2: Main, Shikihime and Event.
 */
namespace Core
{
    public enum RegionType
    {
        Main,
        Shikihime,
        Event,
    }
}
