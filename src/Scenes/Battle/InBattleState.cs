/*
 * Routes server messages during a battle. Dispatch looks up the handler for the message type, and
 * each handler parses the JSON into its info type and forwards it to the BattleView. Most turn
 * messages are dropped until a turn_init has arrived. Several are declined with false while any
 * hand card is still animating. A handled battle_result makes NextState return an EndState; until
 * then NextState returns this instance.
 */
using System.Collections.Generic;
using Core;
using Core.Battle;
using Core.Battle.Message;
using Scenes.Battle;
using Scenes.Home;
using UnityEngine;

namespace Scenes.Battle
{
    public class InBattleState : BattleState
    {
        BattleState _nextState;

        /// <summary>
        /// Maps each message type to its handler; a handler returns false only when it declines the
        /// message because a hand card is animating.
        /// </summary>
        readonly Dictionary<string, System.Func<string, bool>> _msgTypeToFunc;

        /// <summary>
        /// Set by the first turn_init and never cleared; it gates most turn messages and is handed
        /// on to EndState.
        /// </summary>
        bool _hasReceivedTurnInit;

        public InBattleState(
            BattleClient battleClient,
            BattleView battleView
        ) : base(battleClient, battleView) {
            _nextState = this;

            _msgTypeToFunc = new Dictionary<string, System.Func<string, bool>>(){
                { "turn_init", DispatchTurnInit },
                { "pre_attack", DispatchPreAttack },
                { "enemy_lines", DispatchEnemyLine },
                { "draw_units", DispatchDrawUnits },
                { "selecting_units", DispatchSelectingUnits },
                { "next_units", DispatchNextUnits },
                { "turn_result", DispatchTurnResult },
                { "battle_result", DispatchBattleResult },
                { "change_target", DispatchChangeTarget },
                { "stamp", DispatchStamp },
                { "sp_ability_result", DispatchSpAbilityResult },
                { "sp_ability", DispatchSpAbility },
                { "sp_result", DispatchSpResult },
                { "auto_result", DispatchAutoResult },
                { "wait_start", DispatchWaitStart }
            };

            _hasReceivedTurnInit = false;
        }

        public override bool Dispatch(string msgType, string json)
        {
            if (!_msgTypeToFunc.ContainsKey(msgType))
            {
                // Unknown message types are reported as handled and dropped.
                return true;
            }

            var func = _msgTypeToFunc[msgType];

            if (func == null)
            {
                Debug.Log("Undefined msgType: " + msgType);
                return true;
            }
            else
            {
                return func(json);
            }
        }

        /*
         * Top-level Dispatch only checks for turn_init before switching to InBattleState,
         * but multiple requests can send identical turn_init responses.
         * Therefore, InBattleState also checks for turn_init.
         */
        bool DispatchTurnInit(string json)
        {
            // A turn_init is always processed, with no animation check, even when it arrives
            // again.
            _hasReceivedTurnInit = true;

            var info = json.From<TurnInitInfo>();
            battleView.TurnInitInfo(info);
            return true;
        }

        bool DispatchPreAttack(string json)
        {
            // Before the first turn_init the message returns true and is discarded rather than
            // declined.
            if (!_hasReceivedTurnInit)
            {
                return true;
            }

            // This check comes after the turn_init gate, so early messages are discarded even
            // while a card animates.
            if (ShouldWait())
            {
                return false;
            }

            var info = json.From<PreAttackInfo>();
            battleView.PreAttackInfo(info);
            return true;
        }

        bool DispatchEnemyLine(string json)
        {
            if (!_hasReceivedTurnInit)
            {
                return true;
            }

            if (ShouldWait())
            {
                return false;
            }

            var info = json.From<EnemyLinesInfo>();
            battleView.EnemyLinesInfo(info);
            return true;
        }

        bool DispatchDrawUnits(string json)
        {
            if (!_hasReceivedTurnInit)
            {
                return true;
            }

            // draw_units skips the animation check and is forwarded while hand cards animate.
            var info = json.From<DrawUnitsInfo>();
            battleView.DrawUnitsInfo(info);
            return true;
        }

        bool DispatchSelectingUnits(string json)
        {
            if (!_hasReceivedTurnInit)
            {
                return true;
            }

            if (ShouldWait())
            {
                return false;
            }

            var info = json.From<SelectingUnitsInfo>();
            battleView.SelectingUnitsInfo(info);
            return true;
        }

        bool DispatchNextUnits(string json)
        {
            if (!_hasReceivedTurnInit)
            {
                return true;
            }

            if (ShouldWait())
            {
                return false;
            }

            var info = json.From<NextUnitsInfo>();
            battleView.NextUnitsInfo(info, null);
            return true;
        }

        bool DispatchTurnResult(string json)
        {
            if (!_hasReceivedTurnInit)
            {
                return true;
            }

            if (ShouldWait())
            {
                return false;
            }
            var turnResultInfo = json.From<TurnResultInfo>();
            battleView.TurnResultInfo(turnResultInfo);
            return true;
        }

        bool DispatchBattleResult(string json)
        {
            // battle_result is gated only by the animation check, not by turn_init, so it is
            // accepted before any turn has started.
            if (ShouldWait())
            {
                return false;
            }

            var info = json.From<BattleResultInfo>();
            battleView.BattleResultInfo(info);
            // The state change happens only after the view has the result, and the turn_init flag
            // is carried over to EndState.
            _nextState = new EndState(battleClient, battleView) { receivedTurnInit = _hasReceivedTurnInit };
            return true;
        }

        bool DispatchChangeTarget(string json)
        {
            // Don't run wait_func
            var changeTargetInfo = json.From<ChangeTargetInfo>();
            battleView.ChangeTargetInfo(changeTargetInfo);
            return true;
        }

        bool DispatchStamp(string json)
        {
            // Don't run wait_func
            var info = json.From<StampInfo>();
            battleView.StampInfo(info);
            return true;
        }

        bool DispatchSpAbilityResult(string json)
        {
            // SPAbilityに連続して返るとBattleViewがハングすることがあるのでswitch_next用のwait_funcを用意していない。
            // そのためここでshouldWaitなし。
            var spAbilityResultInfo = json.From<SpAbilityResultInfo>();
            battleView.SpAbilityResultInfo(spAbilityResultInfo);
            return true;
        }

        bool DispatchSpResult(string json)
        {
            // sp_result, auto_result and sp_ability also bypass both the turn_init gate and the
            // animation check.
            var spResultInfo = json.From<SpResultInfo>();
            battleView.SpResultInfo(spResultInfo);
            return true;
        }

        bool DispatchAutoResult(string json)
        {
            var autoResultInfo = json.From<AutoResultInfo>();
            battleView.AutoResultInfo(autoResultInfo);
            return true;
        }

        bool DispatchSpAbility(string json)
        {
            var spAbilityInfo = json.From<SpAbilityInfo>();
            battleView.SpAbilityInfo(spAbilityInfo);
            return true;
        }

        bool DispatchWaitStart(string json)
        {
            // Don't run wait_func
            var info = json.From<WaitStartInfo>();
            battleView.WaitStart(info);
            return true;
        }

        public override BattleState NextState()
        {
            // Returns this instance until a battle_result has been handled.
            return _nextState;
        }

        bool ShouldWait()
        {
            // Every deferral in this state depends only on whether a hand card is animating.
            return battleView.unitView.IsAnyHandCardAnimating();
        }
    }
}
