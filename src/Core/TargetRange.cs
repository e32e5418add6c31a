/*
 * Four target ranges valued 0 to 3: Solo, Self, Multi, All.
 */
namespace Core
{
    public enum TargetRange
    {
        Solo,
        Self,
        Multi,
        All,
    }
}
