/*
 * Drives the battle's opening setup and the presentation at the start of each turn. SetInitInfo is
 * called with the battle-wide InitInfo to set up players, SP, the wave and turn display, the
 * background and the BGM. SetTurnInitInfo is called each turn: it resets leftover UI, updates the
 * wave and turn counters and starts StartEffect on the scene. StartEffect swaps in the wave's
 * enemies when the wave changes, plays boss, battle-start and field cut-ins, and refreshes enemy
 * and player state. It then fills any pending wait response with a FinishInitEffectCommand.
 * _initInfo and _currentWave carry state from one turn to the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;
using Core.Battle;
using Core.Battle.Command;
using Core.Battle.Message;
using Jalriren.Cri;

namespace Scenes.Battle
{
    public class BattleInitEffect : BattleWaitEffect
    {
        BattleScene _scene;
        BattleBackground _bg;
        BattleUnitView _unitView;

        /// <summary>
        /// Battle-wide data stored by SetInitInfo; StartEffect falls back to the scene's
        /// BattleServerInfo if this is still null.
        /// </summary>
        InitInfo _initInfo;
        /// <summary>
        /// Last wave shown; it starts at 0, so the first turn's wave (for example 1) counts as a
        /// change and spawns the enemies.
        /// </summary>
        int _currentWave;

        public BattleInitEffect (BattleScene scene, BattleUnitView unitView)
        {
            _scene = scene;
            _bg = scene.GetComponent<BattleBackground> ();
            _unitView = unitView;
        }

        public void Dispose ()
        {
            Debug.LogWarning ("BattleInitEffect.Dispose called");
            _scene = null;
            _bg = null;
            _unitView = null;

            _initInfo = null;
        }

        public void SetInitInfo (InitInfo initInfo)
        {
            Debug.Log ("SetInitInfo called");
            _initInfo = initInfo;

            // The local player's own auto flag from the battle data wins; if they are not in the
            // list, the saved player setting is used instead.
            var myPlayer = initInfo.players.Find (p => p.id == Core.App.core.player.id);
            if (myPlayer != null) {
                _scene.GetComponent<BattleButtons> ().SetAutoFlg (myPlayer.auto_flg);
            } else {
                _scene.GetComponent<BattleButtons> ().SetAutoFlg (Core.App.core.player.player_setting.battle_auto_flg);
            }

            SetPlayers (initInfo.players);
            _unitView.sp.SetSpPoints (_initInfo.sp_points);

            _scene.FindDeep ("SubMenu").SetActive (true);

            _scene.waveTurn.Show(initInfo.wave, initInfo.wave_num, initInfo.turn);

            _bg.Init (_scene.sceneAssets, initInfo);

            // A battle flagged as boss starts on the boss background and BGM; StartEffect switches
            // the BGM later only when a boss appears in a battle without this flag.
            if (initInfo.boss_flg) {
                _bg.ShowBossBg ();
                Core.App.cri.bgm.CueSheetPlay (initInfo.boss_bgm, true);
            } else {
                _bg.ShowNormalBg ();
                Core.App.cri.bgm.CueSheetPlay (initInfo.normal_bgm, true);
            }

            Core.App.cri.bgm.UnloadLastCueSheet ();
        }

        /// <summary>
        /// Slot 0 of the unit and detail views takes the local player; the other players fill slots
        /// 1 onward in list order, and leftover slots are hidden. Example: 3 players and 4 slots
        /// put the two others in slots 1 and 2 and hide slot 3. Nothing is assigned if the local
        /// player is missing.
        /// </summary>
        void SetPlayers (List<PlayerUnit> players)
        {
            var battlePlayerUnitCount = players.Count;
            var unitViewCount = _unitView.players.Count;

            var myPlayer = players.FirstOrDefault (p => p.id == Core.App.core.player.id);

            var currentPlayers = players.Where (p => p.id != Core.App.core.player.id).ToList ();

            if (myPlayer == null) {
                Debug.LogError ("BattleView.SetPlayers, myPlayer == null");
                return;
            }

            var playerUnit = _unitView.players [0];
            playerUnit.SetInitInfo (myPlayer);
            playerUnit.SetActive (true);
            var playerDetail = _unitView.playerDetails [0];
            playerDetail.SetPlayerUnit (myPlayer);

            for (int i = 1; i < unitViewCount; ++i) {
                playerUnit = _unitView.players [i];

                playerDetail = _unitView.playerDetails [i];

                // i counts view slots and currentPlayers excludes the local player, so i <
                // players.Count means a player exists at currentPlayers[i - 1].
                if (i < battlePlayerUnitCount) {
                    playerUnit.SetInitInfo (currentPlayers [i - 1]);
                    playerUnit.SetActive (true);
                    playerDetail.SetPlayerUnit (currentPlayers [i - 1]);
                    playerDetail.SetActive (true);
                } else {
                    playerUnit.SetActive (false);
                    playerUnit.DiactivateFigurePrefab ();
                    playerDetail.SetActive (false);
                }
            }
        }

        /// <summary>
        /// Clears special mode, combo frames and description popups left from the previous turn,
        /// and sets SP from the current player's entry. waveChanged is computed before _currentWave
        /// is overwritten and is then passed to StartEffect, so a repeated wave number causes no
        /// enemy respawn.
        /// </summary>
        public void SetTurnInitInfo (TurnInitInfo turnInitInfo)
        {
            _unitView.sp.DisableSpecialMode ();

            _unitView.HideAllComboFrames ();

            _unitView.playerDescription.Hide ();
            _unitView.enemyDescription.Hide ();
            _unitView.cardDescritption.Hide ();

            var currentPlayer = turnInitInfo.players.FirstOrDefault (p => _unitView.IsCurrentPlayer (p.id));
            if (currentPlayer == null) {
                Debug.LogError ("BattleView.TurnInitInfo, currentPlayer == null, id:" + _unitView.GetCurrentPlayer ().id);
            }
            _unitView.sp.SetPointNum (currentPlayer.sp);

            bool waveChanged = _currentWave != turnInitInfo.wave;
            
            if (waveChanged) {
                _currentWave = turnInitInfo.wave;
                _scene.waveTurn.UpdateWave (_currentWave);
            }
            _scene.waveTurn.UpdateTurn (turnInitInfo.turn);

            _scene.StartCoroutine (StartEffect (turnInitInfo, waveChanged));
        }

        /// <summary>
        /// Creates a 2D object for each enemy under Enemy2DObjects and binds it to the matching UI
        /// slot. Positions come from EnemyUnit.pos and infoPos, indexed first by enemy count minus
        /// one and then by slot, so the layout depends on how many enemies the wave has. Example: 2
        /// enemies use row 1, entries 0 and 1. Slots beyond the enemy count are hidden, and the
        /// unit is deactivated once it has disappeared.
        /// </summary>
        void SetEnemies (List<EnemyUnit> enemies)
        {
            Debug.Log ("BattleInitEffect.SetEnemy");

            _scene.se.Play (CriConsts.SeBattleSystem.EnemyAppear);

            var parent = _scene.FindDeep ("Enemy2DObjects").transform;

            var battleEnemyUnitCount = _unitView.enemies.Count ();
            var enemiesCount = enemies.Count;

            for (int i = 0; i < battleEnemyUnitCount; ++i) {
                var playerUnit = _unitView.enemies [i];
                var playerDetail = _unitView.enemyDetails [i];

                if (i < enemiesCount) {
                    var enemy = enemies [i];

                    playerDetail.SetEnemyUnit (enemy);
                    var infoPos = EnemyUnit.infoPos [enemiesCount - 1] [i];
                    playerDetail.transform.localPosition = infoPos;

                    // The container is named after the enemy's graphic and put on the 2D Sprite
                    // layer; the prefab from the scene assets is instantiated under it.
                    var enemy2DObject = new GameObject (enemy.graphic).transform;
                    enemy2DObject.SetParent (parent, false);
                    enemy2DObject.localPosition = EnemyUnit.pos [enemiesCount - 1] [i];
                    enemy2DObject.gameObject.layer = LayerMask.NameToLayer ("2D Sprite");

                    var originalPrefab = _scene.sceneAssets.Find<GameObject> (enemy.graphic_path);
                    var instance = Object.Instantiate (originalPrefab) as GameObject;
                    instance.transform.SetParent (enemy2DObject, false);

                    // The UI anchor reuses the 2D local position scaled by 100.
                    playerUnit.rectTransform.anchoredPosition = EnemyUnit.pos [enemiesCount - 1] [i] * 100f;
                    playerUnit.SetActive (true);
                    playerUnit.SetInitInfo (enemies [i]);
                    playerUnit.SetEnemyGO (instance);

                    var adjustment = instance.FindDeep ("Adjustment");
                    if (adjustment != null)
                    {
                        var sortingGroup = adjustment.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
                        sortingGroup.sortingLayerName = "Enemy";
                        // The third slot gets sorting order 2, so it draws above the other
                        // enemies, which share order 1.
                        sortingGroup.sortingOrder = (i == 2)? 2: 1;
                    }

                    playerUnit.enemyName.text = enemy.name;
                    playerUnit.namePanel.gameObject.SetActive(true);
                    // The name panel pops in from 80% scale over 0.2 s.
                    iTween.ScaleFrom(playerUnit.namePanel.gameObject, new Vector3(0.8f, 0.8f, 1f), 0.2f);
                }
                else {
                    playerDetail.SetActive (false);
                    playerUnit.SetEnemyGO (null);
                    // Deactivation is deferred to a coroutine that waits for isDisappeared.
                    _scene.StartCoroutine (DeactivateEnemy (playerUnit));
                }
            }
        }

        /// <summary>
        /// Polls once per frame until the unit reports that it has disappeared, then hides it.
        /// </summary>
        IEnumerator DeactivateEnemy(BattleEnemyUnit battleEnemyUnit)
        {
            while (true)
            {
                if (battleEnemyUnit.isDisappeared)
                {
                    break;
                }
                yield return null;
            }
            battleEnemyUnit.SetActive(false);
        }

        public IEnumerator StartEffect (TurnInitInfo turnInitInfo, bool waveChanged)
        {
            if (_initInfo == null) {
                Debug.LogError ("BattleInitEffect.StartEffect, _initInfo == null");
                _initInfo = _scene.GetComponent<BattleServerInfo> ().initInfo;
            }
            if (turnInitInfo == null) {
                Debug.LogError ("BattleInitEffect.StartEffect, turnInitInfo == null");
            } else if (turnInitInfo.enemies == null) {
                Debug.LogError ("BattleInitEffect.StartEffect, turnInitInfo.enemies == null");
            } else if (turnInitInfo.enemies.Count == 0) {
                Debug.LogError ("BattleInitEffect.StartEffect, turnInitInfo.enemies.Count == 0");
            }

            // ここからボス出現したかの判定
            if (waveChanged) {
                // 現在出現してる敵が誰かチェック

                var enemy_ids = turnInitInfo.enemies.Select (e => e.id).ToList ();
                // Enemy details for the wave are taken from InitInfo, keeping only ids in this
                // turn's list; the order follows InitInfo, not the turn list.
                var currentEnemies = _initInfo.enemies.Where (e => enemy_ids.Contains (e.id)).ToList ();

                if (currentEnemies.Any (e => e.boss_flg)) {
                    // In a battle already flagged as boss, the boss BGM has played since
                    // SetInitInfo, so it is not started again.
                    if (!_initInfo.boss_flg) {
                        Core.App.cri.bgm.CueSheetPlay (_initInfo.boss_bgm, true);
                    }

                    yield return new WaitForSeconds (0.5f);
                    _scene.se.Play (CriConsts.SeBattleSystem.BossAppear);

                    // The boss background is switched from inside the cut-in's callback, not after
                    // the cut-in ends.
                    yield return _scene.uiEffect.ShowBossCutIn (() => {
                        _bg.ShowBossBg ();
                    });
                } else {
                    _bg.ShowNormalBg ();
                }

                Core.App.cri.bgm.UnloadLastCueSheet ();

                // Old enemy objects are destroyed before SetEnemies creates the new wave's ones;
                // Unity completes Destroy at the end of the frame.
                foreach (Transform child in _scene.FindDeep ("Enemy2DObjects").transform) {
                    Object.Destroy (child.gameObject);
                }

                SetEnemies (currentEnemies);

                // ウェーブ1の場合Battle Start表示
                if (turnInitInfo.wave == 1) {
                    _scene.se.Play (CriConsts.SeBattleSystem.Battlestart);

                    yield return _scene.uiEffect.ShowBattleStart ();
                }
            }

            //ここから演出

            if(turnInitInfo.field_death_rest_turn > 0)
            {
                yield return _scene.uiEffect.ShowFieldDeathTurn(turnInitInfo.field_death_rest_turn);
            }

            // All three attribute indicators are turned off first. Each field effect's callback
            // then turns on the ones its conditions name: Red is index 0, Blue 1 and Green 2. With
            // no field effects, all three stay off.
            foreach (var rgb in _scene.rgbs)
            {
                rgb.SetActive(false);
            }
            foreach (var fieldEffect in turnInitInfo.field_effects)
            {
                yield return _scene.uiEffect.ShowFieldEffect(fieldEffect.Description, () => {
                    if (fieldEffect.attr_cond_types.Contains(AttrType.Red))
                    {
                        _scene.rgbs[0].SetActive(true);
                    }
                    if (fieldEffect.attr_cond_types.Contains(AttrType.Blue))
                    {
                        _scene.rgbs[1].SetActive(true);
                    }
                    if (fieldEffect.attr_cond_types.Contains(AttrType.Green))
                    {
                        _scene.rgbs[2].SetActive(true);
                    }
                });    
            }

            UpdateEnemyUnits (turnInitInfo.enemies, turnInitInfo.turn);

            UpdateHandCards (turnInitInfo.players, turnInitInfo.turn);

            yield return null;

            _scene.combo.Apply (turnInitInfo.combo);
            _scene.combo.ShowIfNeeded ();
            yield return null;

            // The decide button is shown here but left non-interactable.
            var decideButton = _scene.FindDeep<BattleDecideButton> ("DecideButton");
            decideButton.SetActive (true);
            decideButton.interactable = false;

            // 待ってたらコマンド送信
            if (_waitResponse != null) {
                // _waitResponse is set through the base class; clearing it after filling means the
                // command is written at most once. player_num counts players with hp above 0; for
                // example, hp 120, 0 and 35 gives 2.
                var command = new FinishInitEffectCommand ();
                var activePlayerNum = turnInitInfo.players.Count (p => p.hp > 0);
                command.player_num = activePlayerNum;
                _waitResponse.json = command.json;
                _waitResponse = null;
            }
        }

        /// <summary>
        /// Pushes each player's turn data into the unit and detail views with the matching id.
        /// Marks the current player's target enemy as the only selected one, then loads that
        /// player's hand into the hand cards and slides them in.
        /// </summary>
        void UpdateHandCards (List<TurnInitPlayer> players, int currentTurn)
        {
            foreach (var player in players) {
                var battlePlayerUnit = _unitView.players.FirstOrDefault (p => p.id == player.id);
                if (battlePlayerUnit != null) {
                    battlePlayerUnit.SetTurnInitInfo (player);
                } else {
                    Debug.LogError ("TurnInitInfo, battelPlayerUnit == null, player.id:" + player.id);
                }
                var playerDetail = _unitView.playerDetails.FirstOrDefault (p => p.playerUnit.id == player.id);
                if (playerDetail != null) {
                    playerDetail.SetTurnInitInfo (player, currentTurn);
                } else {
                    Debug.LogError ("TurnInitInfo, playerDetail == null, player.id:" + player.id);
                }
            }

            // 次のターンで選択されている敵を表示する
            var currentPlayer = players.FirstOrDefault (p => _unitView.IsCurrentPlayer (p.id));
            if (currentPlayer == null) {
                Debug.LogError ("BattleView.TurnInitInfo, currentPlayer == null, id:" + _unitView.GetCurrentPlayer ().id);
            }
            var targetEnemy = _unitView.enemies.FirstOrDefault (e => e.id == currentPlayer.target_id);
            if (targetEnemy == null) {
                Debug.LogError ("UpdateAllyUnits targetEnemy == null, id:" + currentPlayer.target_id);
            } else {
                // Selection is exclusive: every enemy is deselected before the target is selected.
                _unitView.enemies.ForEach (e => e.selected = false);
                targetEnemy.selected = true;
                targetEnemy.HideTargetCandidate ();
            }

            // 手札を場に出す
            for (int i = 0; i < currentPlayer.hands.Count; ++i) {
                var hand = currentPlayer.hands [i];
                // A hand entry carries only an id and SP; the ally's data is looked up in
                // InitInfo.
                var ally = _initInfo.FindAllyUnitByID (hand.id);
                _unitView.UpdateHandCard (ally, hand.sp);
            }
            foreach (var handCard in _unitView.handCards) {
                // The candidate flag is reset on every hand card, not only on the ones just
                // updated.
                handCard.candidate = false;
                handCard.SlideInIfNeeded ();
            }
        }

        /// <summary>
        /// Matches each turn enemy to its unit and detail view by id; ids with no matching view are
        /// logged and skipped.
        /// </summary>
        void UpdateEnemyUnits (List<TurnInitEnemy> enemies, int currentTurn)
        {
            foreach (var enemy in enemies) {
                var battleEnemyUnit = _unitView.enemies.FirstOrDefault (e => e.id == enemy.id);
                if (battleEnemyUnit != null) {
                    battleEnemyUnit.SetTurnInitInfo (enemy);
                } else {
                    Debug.LogError ("TurnInitInfo, battleEnemyUnit == null, enemy.id:" + enemy.id);
                }
                var enemyDetail = _unitView.enemyDetails.FirstOrDefault (p => p.enemyUnit.id == enemy.id);
                if (enemyDetail != null) {
                    enemyDetail.SetTurnInitInfo (enemy, currentTurn);
                } else {
                    Debug.LogError ("TurnInitInfo, enemyDetail == null, enemy.id:" + enemy.id);
                }
            }
        }
    }
}
