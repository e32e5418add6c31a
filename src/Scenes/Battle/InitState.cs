/*
 * Handles messages before the battle starts. An auto_result is forwarded to the view, and any
 * other type except init is logged and dropped. An init starts the client loop and makes NextState
 * return a new InBattleState.
 */
using Core.Battle.Message;
using Scenes.Battle;
using UnityEngine;

namespace Scenes.Battle
{
    public class InitState : BattleState
    {
        BattleState _nextState = null;

        public InitState(BattleClient battleClient, BattleView battleView) : base(battleClient, battleView)
        {
            _nextState = this;
        }

        public override bool Dispatch(string msgType, string json)
        {
            if (msgType == "auto_result") // BattleResultのshowで使用する
            {
                var autoResultInfo = json.From<AutoResultInfo>();
                battleView.AutoResultInfo(autoResultInfo);
                return true;
            }

            if (msgType != "init")
            {
                Debug.LogWarning("drop message:" + json);
                return true;
            }

            var initInfo = json.From<InitInfo>();
            // StartLoop runs before the next state is created.
            battleClient.StartLoop(initInfo);

            _nextState = new InBattleState(battleClient, battleView);

            // Every message counts as handled here, dropped ones included.
            return true;
        }

        public override BattleState NextState()
        {
            return _nextState;
        }
    }
}
