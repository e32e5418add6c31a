// Stand-in for Unity's UnityEngine.Assertions: the namespace that src/ imports; nothing of it is called.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
