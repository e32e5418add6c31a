// Stand-in for Unity's UnityEngine.Serialization: the namespace that src/ imports; nothing of it is called.
namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute
    {
    }
}
