/*
 * Base battle state whose hooks default to the following: Dispatch reports a message as unhandled,
 * NextState gives null, the main loop continues and no forced finish is asked. Subclasses override
 * these and reach the client and view through the protected getters.
 */
using Core.Battle.Message;

namespace Scenes.Battle
{
  public class BattleState : System.IDisposable
  {
    private BattleClient _battleClient;
    private BattleView _battleView;

    protected BattleState(BattleClient battleClient, BattleView battleView)
    {
      _battleClient = battleClient;
      _battleView = battleView;
    }

    protected BattleClient battleClient
    {
      get { return _battleClient; }
    }

    protected BattleView battleView
    {
      get { return _battleView; }
    }

    /// <summary>
    /// 受け取った電文を処理する
    /// </summary>
    /// <param name="msgType">受け取った電文のタイプ名</param>
    /// <param name="json">受け取った電文</param>
    /// <returns>受け取った電文を処理できたかどうか</returns>
    public virtual bool Dispatch(string msgType, string json)
    {
      return false;
    }

    public virtual BattleState NextState()
    {
      return null;
    }

    public virtual bool NeedsToContinueMainLoop()
    {
      return true;
    }

    public virtual bool NeedsToForceFinish()
    {
      return false;
    }

    /// <summary>
    /// Only the two references are dropped; the client and view are not disposed here. After this,
    /// both getters return null.
    /// </summary>
    public virtual void Dispose()
    {
      _battleClient = null;
      _battleView = null;
    }
  }
}
