/*
 * Plays the win or lose cut-in at the end of a battle and then reports that it is done.
 * SetWaitResponse hands the response to the base class and starts a coroutine on the scene. That
 * coroutine shows the cut-in, calls the scene's result handler, and finally writes a
 * FinishTurnEndEffectCommand's JSON into the response.
 */
using System.Collections;
using UnityEngine;
using Core;
using Core.Battle.Command;
using Core.Battle.Message;

namespace Scenes.Battle
{
    public class BattleEndEffect : BattleWaitEffect
    {
        private BattleScene _scene;
        private BattleResultInfo _battleResultInfo;
        public BattleEndEffect (BattleScene scene, BattleResultInfo battleResultInfo)
        {
            _scene = scene;
            _battleResultInfo = battleResultInfo;
        }

        public void Dispose ()
        {
            _scene = null;
            _battleResultInfo = null;
        }

        public override void SetWaitResponse (WaitForResponse waitResponse)
        {
            base.SetWaitResponse (waitResponse);

            if (_battleResultInfo == null) {
                Debug.LogError ("BattleEndEffect.SetWaitResponse _battleResultInfo == null");
                return;
            }

            // The coroutine runs on the scene because this class is not a component; if there is
            // no result info, nothing starts and the response is never filled.
            _scene.StartCoroutine (StartEffect (waitResponse));
        }

        private IEnumerator StartEffect (WaitForResponse waitResponse)
        {
            yield return ShowCutIn (_battleResultInfo);
            waitResponse.json = new FinishTurnEndEffectCommand ().json;
        }

        private IEnumerator ShowCutIn (BattleResultInfo info)
        {
            if (info.isWinner) {
                yield return _scene.uiEffect.ShowWinCutIn (null);
            } else {
                yield return _scene.uiEffect.ShowLoseCutIn (null);
            }

            _scene.OnBattleResultCutInFinish (info);
        }
    }
}
