// Stand-in for UniRx: the Diagnostics namespace, which src/ imports; nothing of it is called.
namespace UniRx.Diagnostics
{
    public static class LogEntryExtensions
    {
    }
}
