/*
 * Non-Unity base for views; it keeps the owning scene until Dispose clears it.
 */
using System;
using Proxies;
using Scenes;

namespace Core
{
  public class BaseView : IDisposable
  {
    public BaseView(BaseScene baseScene)
    {
      scene = baseScene;
    }

    public BaseScene scene { get; private set; }

    public virtual void Dispose()
    {
      scene = null;
    }
  }
}
