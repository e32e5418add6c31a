using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Shared
{
  /// <summary>
  /// Passes an event on to the handlers of the parents.
  /// </summary>
  public static class FindInterface
  {
    /// <summary>
    /// Every component of type T on every ancestor gets the call, nearest parent first; self is
    /// skipped.
    /// </summary>
    public static void DoParentEventSystemHandler<T>(Transform self, Action<T> action) where T : IEventSystemHandler
    {
      var parent = self.parent;
      while (parent != null)
      {
        foreach (var handler in parent.GetComponents<T>())
        {
          action(handler);
        }
        parent = parent.parent;
      }
    }
  }
}
