/*
 * Final battle state. It accepts every incoming message and stops the main loop. It keeps
 * returning itself as the next state, and it asks for a forced finish unless receivedTurnInit was
 * set to true beforehand.
 */
using Core;
using Core.Battle;
using Core.Battle.Message;

namespace Scenes.Battle
{
  public class EndState : BattleState
  {
    /// <summary>
    /// ターンインイベントを既に受信しているかどうか
    /// </summary>
    private bool _receivedTurnInit;

    public EndState(
      BattleClient battleClient,
      BattleView battleView) : base(battleClient, battleView)
    {
    }

    /// <summary>
    /// ターンインイベントを既に受信しているかどうかを設定
    /// </summary>
    public bool receivedTurnInit
    {
      // The setter is write-only and the flag starts false, so NeedsToForceFinish answers true
      // until a caller sets it.
      set { _receivedTurnInit = value; }
    }

    public override bool Dispatch(string msgType, string json)
    {
      return true;
    }

    public override bool NeedsToContinueMainLoop()
    {
      return false;
    }

    public override bool NeedsToForceFinish()
    {
      // ターンインイベントを受信していないなら強制終了する
      return !_receivedTurnInit;
    }

    public override BattleState NextState()
    {
      return this;
    }
  }
}
