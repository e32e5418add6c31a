// Stand-in for Unity's UnityEngine.SocialPlatforms: the namespace that src/ imports; nothing of it is called.
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
    }
}
