/*
 * Names three choices, All, Volume and Children, in the UnityEngine.AI namespace.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All,
        Volume,
        Children
    }
}
