// Stand-in for UniRx: the Triggers namespace, which src/ imports; nothing of it is called.
namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
    }
}
