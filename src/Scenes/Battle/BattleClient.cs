/*
 * Owns the battle's WebSocket connection and drives a BattleState machine from it. Each frame,
 * Update passes incoming messages to the current state, applies a pending close event and then
 * advances the state. A coroutine started by StartLoop loads assets and applies the init info.
 * While the state wants the main loop, that coroutine sends ready commands and waits for the view
 * to finish each effect stage, then it waits for the end effect. The client is located by the
 * GameObject name "BattleClient", and the static helpers SendCommand, TryExit and Finish rely on
 * that lookup.
 */
using System.Collections;
using Core;
using Core.Battle.Command;
using Core.Battle.Message;
using Proxies;
using UnityEngine;

namespace Scenes.Battle
{
    public class BattleClient : BaseScript
    {
        /// <summary>
        /// One shared ready command instance, sent twice in each main loop round.
        /// </summary>
        public static readonly ReadyCommand ready = new ReadyCommand();

        private BattleView _view;
        private WebSocketProxy _proxy;
        private BattleState _battleState;

        /// <summary>
        /// Handle of the main Loop coroutine, kept so StartLoop, Surrender and Dispose can stop it.
        /// </summary>
        private Coroutine _loopCoroutine;
        /// <summary>
        /// Set by the proxy's close callback and consumed on the next Update, so close handling
        /// runs inside Update rather than inside the callback.
        /// </summary>
        private CloseEventArgs _closeEventArgs;

        /// <summary>
        /// Close codes the server can send. Only Win, Lose and Error can lead to a forced finish;
        /// Pause is ignored.
        /// </summary>
        public enum CloseCode
        {
            Pause = 1005,
            Win = 4000,
            Lose = 4001,
            Error = 4999
        };

        /// <summary>
        /// Looks the client up by GameObject name on every access and returns null when no such
        /// object exists.
        /// </summary>
        private static BattleClient Instance
        {
            get
            {
                GameObject found = GameObject.Find("BattleClient");
                return found == null ? null : found.GetComponent<BattleClient>();
            }
        }

        public static BattleClient Create(BattleView view, ConnectInfo connectInfo)
        {
            return InitClient(view, connectInfo);
        }

        /// <summary>
        /// Reuses the existing "BattleClient" object if one is found, so calling Create again
        /// re-initialises the same component with a new view and connection.
        /// </summary>
        private static BattleClient InitClient(BattleView view, ConnectInfo connectInfo)
        {
            GameObject gameObject = (Instance == null ? new GameObject("BattleClient", typeof(BattleClient)) : Instance.gameObject);
            BattleClient battleClient = gameObject.GetComponent<BattleClient>();
            battleClient.InitInternal(view, connectInfo);
            return battleClient;
        }

        private void InitInternal(BattleView view, ConnectInfo connectInfo)
        {
            _view = view;
            // The callback given to the proxy sends an InitCommand as JSON, which starts the
            // battle exchange with the server.
            _proxy = WebSocketProxy.Init(connectInfo.serverURL, "BattleWebSocketProxy", p => p.Send(new Core.Battle.Command.InitCommand().json));
            _proxy.onClose = (_, c) => _closeEventArgs = c;
            // Every battle starts in InitState.
            _battleState = new InitState(this, view);
        }

        protected override void Update()
        {
            if (_proxy == null)
            {
                return;
            }

            // メッセージが複数きた場合に、View生成前メッセージにも対応するため、
            // 現在のキュー件数分だけを一度だけ処理して、処理されない分は再登録する
            int messageCount = _proxy.messageCount;
            // Example: with three queued messages and the first one rejected, the second and third
            // are dispatched now, and the first is appended back and retried next frame.
            for (int i = 0; i < messageCount; i++)
            {
                string message = _proxy.message;
                if (message == null)
                {
                    // A null message means the queue ran dry before the snapshot count was
                    // reached.
                    break;
                }

                var isProceedMessage = Dispatch(message);
                if (!isProceedMessage)
                {
                    _proxy.EnqueueMessage(message);
                }
            }

            HandleCloseEvent();

            // The state machine advances once per frame, after messages and the close event have
            // been handled.
            _battleState = _battleState.NextState();

        }

        /// <summary>
        /// Win, Lose and Error finish the battle only when the current state says a forced finish
        /// is needed. Pause, any other code, or a missing state leave the battle alone. The stored
        /// args are cleared first, so each close is handled once.
        /// </summary>
        private void HandleCloseEvent()
        {
            if (_closeEventArgs == null)
            {
                return;
            }

            var args = _closeEventArgs;
            _closeEventArgs = null;

            Debug.Log("BattleClient.HandleCloseEvent:" + _battleState);

            if (args.Code == (ushort)CloseCode.Pause)
            {
                return;
            }

            if (_battleState == null)
            {
                return;
            }

            if (!_battleState.NeedsToForceFinish())
            {
                return;
            }

            var battleScene = _view.scene as BattleScene;

            if (args.Code == (ushort)CloseCode.Win)
            {
                battleScene.ForceFinishBattle(true);
            }
            else if (args.Code == (ushort)CloseCode.Lose)
            {
                battleScene.ForceFinishBattle(false);
            }
            else if (args.Code == (ushort)CloseCode.Error)
            {
                battleScene.ForceFinishBattle();
            }
        }

        /// <summary>
        /// Does nothing when no "BattleClient" object exists.
        /// </summary>
        public static void Finish()
        {
            Debug.Log("BattleClient.Finish");
            if (Instance != null)
            {
                Instance.Dispose();
            }
        }

        /// <summary>
        /// Releases the connection, the view and the state, then stops the loop. Each field is
        /// nulled, so a second Dispose skips it.
        /// </summary>
        public override void Dispose()
        {
            Debug.Log("BattleClient.Dispose");
            if (_proxy != null)
            {
                _proxy.Dispose();
                _proxy = null;
            }

            if (_view != null)
            {
                _view.Dispose();
                _view = null;
            }

            if (_battleState != null)
            {
                _battleState.Dispose();
                _battleState = null;
            }

            if (_loopCoroutine != null)
            {
                StopCoroutine(_loopCoroutine);
                _loopCoroutine = null;
            }
        }

        /// <summary>
        /// Only one main loop runs at a time; a running loop is stopped and replaced.
        /// </summary>
        public void StartLoop(Core.Battle.Message.InitInfo initInfo)
        {
            if (_loopCoroutine != null)
            {
                Debug.LogWarning("BattleClient.StartLoop, loopCoroutine != null, recreate Coroutine");
                StopCoroutine(_loopCoroutine);
                _loopCoroutine = null;
            }

            _loopCoroutine = StartCoroutine(Loop(initInfo));
        }

        private IEnumerator Loop(InitInfo initInfo)
        {
            Debug.Log("BattleClient.Loop start");

            // アセットの読み込み
            yield return _view.LoadAssets(initInfo);
            // InitInfoの反映
            yield return _view.InitInfo(initInfo);

            // 戦闘ループの開始
            while (_battleState.NeedsToContinueMainLoop())
            {
                // 開始演出終了の通知 -- end_init_effect
                ready.Send();
                // 開始演出の終了待ち
                yield return _view.Wait(new WaitForResponse("wait_init_effect"));

                // 戦闘演出終了の通知 -- end_turn_effect
                ready.Send();
                // 戦闘演出の終了待ち
                yield return _view.Wait(new WaitForResponse("wait_turn_effect"));
            }

            Debug.Log("BattleClient.Loop finish");

            // After the main loop ends, the same coroutine goes on to wait for the end effect.
            yield return WaitBattleEnd();
        }

        public static void TryExit()
        {
            Instance.Surrender();
        }

        /// <summary>
        /// Sends an exit command, cuts the current turn effect and drops the main loop, then waits
        /// for the battle end in a new coroutine.
        /// </summary>
        private void Surrender()
        {
            new BattleCommand("exit").Send();
            _view.StopTurnResultEffect();

            if (_loopCoroutine != null)
            {
                StopCoroutine(_loopCoroutine);
                _loopCoroutine = null;
            }

            StartWaitingBattleEnd();
        }

        public void StartWaitingBattleEnd()
        {
            StartCoroutine(WaitBattleEnd());
        }

        private IEnumerator WaitBattleEnd()
        {
            // コマンド取得中の可能性があるので先に終了
            while(_battleState.NeedsToContinueMainLoop()){
                yield return null;
            }

            // Resets the speed set by the speed button so that the end effect plays at normal
            // time.
            Time.timeScale = 1f;
            WaitForResponse endEffect = new WaitForResponse("wait_end_effect");
            yield return _view.Wait(endEffect);
        }

        public static void SendCommand(BattleCommand command)
        {
            Debug.Log("send json:" + command.json);
            // Static so other scripts can send commands; it needs a live "BattleClient" object
            // with a proxy.
            Instance._proxy.Send(command.json);
        }

        /// <summary>
        /// Parses the JSON only to read its type, then lets the current state handle the raw
        /// string. A false result tells Update to queue the message again.
        /// </summary>
        public bool Dispatch(string json)
        {
            var message = StringExtensions.From<BattleMessage>(json);

            if (_battleState == null)
            {
                return false;
            }

            return _battleState.Dispatch(message.type, json);
        }

        /// <summary>
        /// Closes the socket and drops its delegates. _proxy is kept, so Update keeps polling it
        /// and Dispose still releases it later.
        /// </summary>
        public void Close()
        {
            if (_proxy != null)
            {
                _proxy.Close();
                _proxy.RemoveAllDelegate();
            }
        }
    }
}
