/*
 * Plays the client-side battle presentation for server battle messages: pre-attack enemy actions,
 * next-unit choices, other players' selections, turn results and enemy lines, most of them as
 * coroutines started on the scene. A turn result runs through StartTurnResult in a fixed order:
 * load effect prefabs, ally actions, an optional combined SP attack, enemy actions, then regen,
 * poison, meditation and SP-over-time ticks, and the combo bonus. It then signals completion by
 * writing a FinishTurnEffectCommand into _waitResponse once that is set. Each unit action splits
 * into sub-actions; DoSubAction picks the result list and per-target handler by action type, and
 * SubActionFunc plays targets one after another or in parallel by target range. SetInitInfo must
 * come before any turn result with an SP cooperation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scenes.Battle
{
	public class BattleTurnEffect : BattleWaitEffect
	{
		/// <summary>
		/// Host of every coroutine started here, and the source of uiEffect, combo, se and
		/// sceneAssets.
		/// </summary>
		private BattleScene _scene;
		private BattleUnitView _unitView;
		/// <summary>
		/// Set by SetInitInfo and read only in the SP cooperation branch, to map unit ids to units
		/// across all players; null until SetInitInfo is called.
		/// </summary>
		private Core.Battle.Message.InitInfo _initInfo;
		/// <summary>
		/// Handles kept so StopEffect can stop them; each Set method overwrites its handle, so only
		/// the latest coroutine of each kind is held.
		/// </summary>
		private Coroutine _preAttackCoroutine;
		private Coroutine _turnResultCoroutine;
		private Coroutine _nextUnitCoroutine;
		/// <summary>
		/// Per-turn prefab cache: cleared and refilled by LoadEffects at the start of every turn
		/// result, then searched by DoSubAction through graphic_prefab_path.
		/// </summary>
		private SceneAssets effects;
		private BattleMenu _menu;
		/// <summary>
		/// Position of the next SP cut-in among the SP split names; reset to 0 per turn result and
		/// incremented per SP ally action, so three SP actions in one turn get 0, 1 and 2.
		/// </summary>
		private int spIndex;
		/// <summary>
		/// Turn number of the latest turn result, handed to the buff, debuff, cure and dispel
		/// handlers.
		/// </summary>
		private int _currentTurn;

		public BattleTurnEffect(BattleScene scene, BattleUnitView unitView)
		{
			_scene = scene;
			_menu = scene.GetComponent<BattleMenu>();
			_unitView = unitView;
			effects = new SceneAssets();
		}

		/// <summary>
		/// Only drops references; it stops no coroutine, so StopEffect is the call that halts
		/// running effects and completes a pending wait.
		/// </summary>
		public void Dispose()
		{
			_scene = null;
			_unitView = null;
			_waitResponse = null;
			_preAttackCoroutine = null;
			_turnResultCoroutine = null;
			_nextUnitCoroutine = null;
		}

		public void SetInitInfo(Core.Battle.Message.InitInfo initInfo)
		{
			_initInfo = initInfo;
		}

		public void SetPreAttackInfo(Core.Battle.Message.PreAttackInfo preAttackInfo)
		{
			_preAttackCoroutine = _scene.StartCoroutine(StartPreAttack(preAttackInfo));
		}

		/// <summary>
		/// Buttons stay disabled for the whole sequence. Only Enemy actions are animated, one after
		/// another; any other unit type is logged and skipped. The ready message goes out once
		/// every action has played.
		/// </summary>
		IEnumerator StartPreAttack(Core.Battle.Message.PreAttackInfo preAttackInfo)
		{
			_unitView.DisableButtons();
			yield return _scene.uiEffect.ShowPreAttack();
			_unitView.playerDescription.Hide();
			_unitView.enemyDescription.Hide();
			foreach (var action in preAttackInfo.sortedActions)
			{
				if (action.unit_type == Core.UnitType.Enemy)
				{
					yield return EnemyActionEffect(action);
				}
				else
				{
					Debug.LogError("StartEffect, unknown unit_type:" + action.unit_type);
				}
			}
			_unitView.EnableButtons();

			// 演出終了即
			BattleClient.ready.Send();
		}

		public void SetNextUnitInfo(Core.Battle.Message.NextUnitsInfo info, System.Action callback)
		{
			_nextUnitCoroutine = _scene.StartCoroutine(StartNextUnitEffect(info, callback));
		}

		/// <summary>
		/// For the local player, menu and buttons are notified, combo frames hidden and hand cards
		/// locked, with a quarter-second pause before the unit panel updates; other players' panels
		/// update at once. The callback runs even when no player view matches the id.
		/// </summary>
		IEnumerator StartNextUnitEffect(Core.Battle.Message.NextUnitsInfo info, System.Action callback)
		{
			if (info.player.id == Core.App.core.player.id)
			{
				_scene.GetComponent<BattleMenu>().ReceivedNextUnitsInfo();
				_scene.GetComponent<BattleButtons>().ReceivedNextUnitsInfo();
				_unitView.HideAllComboFrames();
				_unitView.DisableHandCardButtons();
				yield return new WaitForSeconds(0.25f);
			}
			var playerView = _unitView.players.FirstOrDefault((BattlePlayerUnit p) => p.id == info.player.id);
			if (playerView == null)
			{
				Debug.LogError("StartNextUnitEffect, player == null, id:" + info.player.id);
			}
			else
			{
				playerView.SetNextUnitInfo(info.player, _scene.combo);
			}
			if (callback != null) callback();
		}

		public void SetSelectingUnitsInfo(Core.Battle.Message.SelectingUnitsInfo info)
		{
			// The local player's own selections are skipped; only other players' in-progress
			// choices are shown.
			if (_unitView.IsCurrentPlayer(info.player_id)) return;
			var player = _unitView.players.FirstOrDefault((BattlePlayerUnit p) => p.id == info.player_id);
			if (player == null)
			{
				Debug.LogError("StartNextUnitEffect, player == null, id:" + info.player_id);
			}
			else
			{
				player.SetSelectingUnits(info.selecting_units, _scene.combo);
			}
		}

		public void SetTurnResultInfo(Core.Battle.Message.TurnResultInfo info)
		{
			_turnResultCoroutine = _scene.StartCoroutine(StartTurnResult(info));
		}

		/// <summary>
		/// Buttons are disabled from the start and re-enabled only after _waitResponse appears, so
		/// the player cannot act while the turn plays. When no enemy is left alive after the ally
		/// actions and SP cooperation, enemy actions and all ticks are skipped.
		/// </summary>
		IEnumerator StartTurnResult(Core.Battle.Message.TurnResultInfo info)
		{
			_unitView.DisableButtons();
			// Entries for the local player only; either is null when this turn has none.
			var combo_bonus = info.combo_complete_bonuses.FirstOrDefault((c) => c.player_id == Core.App.core.player.id);
			var sp_dot_tmp  = info.sp_dots.FirstOrDefault((s) => s.player_id == Core.App.core.player.id);
			foreach (var p in _unitView.players) p.HideThinking();
			foreach (var e in _unitView.enemies) e.HideTargetCandidate();
			_scene.GetComponent<BattleButtons>().HideCountDown();
			_currentTurn = info.turn;
			_unitView.playerDescription.Hide();
			_unitView.enemyDescription.Hide();
			_unitView.cardDescritption.Hide();
			// The gauge starts at the server's SP minus the combo bonus plus the SP dot, so the
			// later SpDot and combo steps play out from that value. Example: sp 10, bonus 3, dot 2
			// gives 10 - 3 + 2 = 9.
			foreach (var player in info.players)
			{
				if (player.id != Core.App.core.player.id) continue;
				var sp = player.sp;
				if (combo_bonus != null) sp -= combo_bonus.amount;
				if (sp_dot_tmp != null) sp += sp_dot_tmp.amount;
				_unitView.sp.SetPointNum(sp);
			}
			_scene.combo.Apply(info.combo);
			// Must finish before any sub-action plays, because DoSubAction finds its prefab only
			// in the cache this fills.
			yield return LoadEffects(info);

			foreach (var player in _unitView.players)
			{
				yield return player.ShowCurseDamage();
			}

			spIndex = 0;
			foreach (var action in info.ally_actions)
			{
				yield return AllyActionEffect(action, info.sp_split_names);
			}

			// Needs _initInfo; the local player must be in it or the whole cut-in and damage
			// sequence is skipped with an error.
			if (info.sp_cooperation.isEnable)
			{
				var currentPlayer = _initInfo.players.FirstOrDefault((Core.Battle.PlayerUnit p) => p.id == Core.App.core.player.id);
				if (currentPlayer == null)
				{
					Debug.LogError("BattleTurnEffect.StartTurnResult, currentPlayer == null, player_id:" + Core.App.core.player.id);
				}
				else
				{
					var allUnits = _initInfo.players.SelectMany((Core.Battle.PlayerUnit p) => p.units);
					// Ids are mapped in order; an id found in no player's units becomes a null
					// entry rather than being dropped.
					var units = info.sp_cooperation.unit_ids.Select((int id) => allUnits.FirstOrDefault((Core.Battle.AllyUnit u) => u.id == id)).ToList();
					yield return _scene.uiEffect.ShowCombiAttack(units, _scene.sceneAssets);
					// Damage animations are started without waiting, so every hit enemy plays at
					// once while the SP name is shown.
					foreach (var damage in info.sp_cooperation.damages)
					{
						// 敵Unitのアニメーション
						var enemyUnit = _unitView.enemies.FirstOrDefault((BattleEnemyUnit u) => u.id == damage.enemy_id);
						if (enemyUnit == null)
						{
							Debug.LogError("StartTurnResult, enemyUnit == null, enemy_id:" + damage.enemy_id);
						}
						else
						{
							//出力のみ
							_scene.StartCoroutine(enemyUnit.Damage(damage.hp, new Core.Battle.Message.DamageInfo(damage.damage, false), false, null, true));
						}
					}

					// Split names are joined in index order, whatever order they arrived in;
					// entries with index 1 "B" and index 0 "A" give "AB".
					var orderedSpSplitNames = info.sp_split_names.OrderBy((Core.Battle.Message.SpSlitName n) => n.index).ToList();
					string combineName = string.Empty;
					foreach (var name in orderedSpSplitNames)
					{
						combineName += name.sp_split_name;
					}
					yield return _menu.message.ShowSpName(combineName);
				}
			}

			// With every enemy dead, only visible over-killed enemies play the dead effect, then a
			// 1.5 s pause and the wait for _waitResponse before finishing early.
			if (_unitView.enemies.Count((BattleEnemyUnit e) => e.isAlive) == 0)
			{
				Debug.LogWarning("enemies.Count(isAlive) == 0");
				foreach (var enemyUnit in _unitView.enemies)
				{
					if (enemyUnit.isActiveAndEnabled && enemyUnit.isOverKill)
					{
						enemyUnit.DeadEffect();
					}
				}
				yield return new WaitForSeconds(1.5f);
				while (_waitResponse == null) yield return null;
				_unitView.EnableButtons();
				_menu.message.Hide();
				_waitResponse.json = new Core.Battle.Command.FinishTurnEffectCommand().json;
				yield break;
			}

			// Enemy actions play strictly one after another, each waited on in full.
			foreach (var action in info.enemy_actions)
			{
				yield return EnemyActionEffect(action);
			}

			// Target lookups here are by id within the list that matches target_type; an unknown
			// type is logged and skipped.
			foreach (var regene in info.regenes)
			{
				switch (regene.target_type)
				{
					case Core.TargetType.Player:
						var playerUnit = _unitView.players.FirstOrDefault((BattlePlayerUnit p) => p.id == regene.id);
						yield return playerUnit.Regeneration(regene, Core.TargetRange.Solo, null);
						break;
					case Core.TargetType.Enemy:
						var enemyUnit = _unitView.enemies.FirstOrDefault((BattleEnemyUnit p) => p.id == regene.id);
						yield return enemyUnit.Regeneration(regene, Core.TargetRange.Solo, null);
						break;
					default:
						Debug.LogError("RegeneInfo, unknown target_type:" + regene.target_type);
						break;
				}
			}

			foreach (var poison in info.poisons)
			{
				if (poison.target_type == Core.TargetType.Player)
				{
					var playerUnit = _unitView.players.FirstOrDefault((BattlePlayerUnit p) => p.id == poison.id);
					yield return playerUnit.Poisoned(poison, Core.TargetRange.Solo, null);
				}
				else if (poison.target_type == Core.TargetType.Enemy)
				{
					var enemyUnit = _unitView.enemies.FirstOrDefault((BattleEnemyUnit p) => p.id == poison.id);
					yield return enemyUnit.Poisoned(poison, Core.TargetRange.Solo, null);
				}
				else
				{
					Debug.LogError("StartEffect, poisons, unknown target_type:" + poison.target_type);
				}
			}

			// Meditation plays only for the local player, against the local SP gauge; teammates'
			// entries are logged and ignored.
			foreach (var med in info.meditations)
			{
				var playerUnit = _unitView.players.FirstOrDefault((BattlePlayerUnit p) => p.id == med.player_id);
				if (playerUnit != null)
				{
					if (playerUnit.id == Core.App.core.player.id)
					{
						yield return playerUnit.Meditation(med, _unitView.sp, Core.TargetRange.Self, null);
					}
					else
					{
						Debug.Log("MeditationIfo, ally player was ignored, player_id:" + med.player_id);
					}
				}
				else
				{
					Debug.LogError("MeditationInfo, playerUnit == null, player_id:" + med.player_id);
				}
			}

			// Same rule as meditation: only the local player's SP gauge is animated.
			foreach (var sp_dot in info.sp_dots)
			{
				var playerUnit = _unitView.players.FirstOrDefault((BattlePlayerUnit p) => p.id == sp_dot.player_id);
				if (playerUnit != null)
				{
					if (playerUnit.id == Core.App.core.player.id)
					{
						yield return playerUnit.SpDot(sp_dot, _unitView.sp, Core.TargetRange.Self, null);
					}
					else
					{
						Debug.Log("SpDotInfo, ally player was ignored, player_id:" + sp_dot.player_id);
					}
				}
				else
				{
					Debug.LogError("SpDotInfo, playerUnit == null, player_id:" + sp_dot.player_id);
				}
			}

			// The charge effect runs alongside a half-second pause; then the combo resets and the
			// gauge jumps to the bonus's sp value, the final SP for the turn.
			if (combo_bonus != null)
			{
				_scene.StartCoroutine(_scene.uiEffect.ShowComboSpCharge());
				_scene.se.Play(Jalriren.Cri.CriConsts.SeBattleSystem.ComboSuccess);
				yield return new WaitForSeconds(0.5f);
				_scene.combo.Reset(info.combo);
				_unitView.sp.SetPointNum(combo_bonus.sp);
			}
			while (_waitResponse == null) yield return null;
			_unitView.EnableButtons();
			_waitResponse.json = new Core.Battle.Command.FinishTurnEffectCommand().json;
		}

		/// <summary>
		/// Paths come from every sub-action of every action, with duplicates removed, and the whole
		/// step lasts at least 0.5 s. A 0.2 s load waits another 0.3 s; a 0.7 s load adds nothing.
		/// </summary>
		private IEnumerator LoadEffects(Core.Battle.Message.TurnResultInfo info)
		{
			float startTime = UnityEngine.Time.realtimeSinceStartup;
			effects.Clear();
			var effectList = info.actions.SelectMany((a) => a.actions.Select((aa) => aa.graphic_prefab_path)).Distinct().ToList();
			yield return effects.LoadAssetsFromBundle(AssetBundles.Paths.battle_effect, effectList, typeof(GameObject), null);
			float diffTime = UnityEngine.Time.realtimeSinceStartup - startTime;
			Debug.Log("BattleTurnResult.LoadEffects load time:" + diffTime);
			//0.5秒遅延がかかっていなければ0.5秒遅延させる
			if (diffTime < 0.5f) yield return new WaitForSeconds(0.5f - diffTime);
		}

		public void SetEnemyLinesInfo(Core.Battle.Message.EnemyLinesInfo info)
		{
			_scene.StartCoroutine(StartEnemyLines(info));
		}

		/// <summary>
		/// For each line in turn, the speaking enemy's name panel is shown with a scale-in from
		/// 0.8, the line plays, and the panel hides again; ready is sent after the last line.
		/// </summary>
		IEnumerator StartEnemyLines(Core.Battle.Message.EnemyLinesInfo info)
		{
			var uiEffect = _scene.uiEffect;
			foreach (var line in info.lines)
			{
				var enemyUnit = _unitView.enemies.FirstOrDefault((BattleEnemyUnit e) => e.id == line.enmey_id);
				enemyUnit.namePanel.gameObject.SetActive(true);
				iTween.ScaleFrom(enemyUnit.namePanel.gameObject, new Vector3(0.8f, 0.8f, 1f), 0.2f);
				yield return uiEffect.ShowEnemyLine(line);
				enemyUnit.namePanel.gameObject.SetActive(false);
			}
			BattleClient.ready.Send();
		}

		/// <summary>
		/// After stopping whatever is held, a pending wait is given the finish command at once and
		/// cleared, so the next turn starts with no response set.
		/// </summary>
		public void StopEffect()
		{
			if (_preAttackCoroutine != null)
			{
				_scene.StopCoroutine(_preAttackCoroutine);
			}
			if (_turnResultCoroutine != null)
			{
				_scene.StopCoroutine(_turnResultCoroutine);
			}
			if (_nextUnitCoroutine != null)
			{
				_scene.StopCoroutine(_nextUnitCoroutine);
			}
			if (_waitResponse != null)
			{
				_waitResponse.json = new Core.Battle.Command.FinishTurnEffectCommand().json;
				_waitResponse = null;
			}
		}

		/// <summary>
		/// The unit is found among attack units by its unit id and returns early if absent. The
		/// player name stays empty when no player matches; it labels the SP cut-in only.
		/// </summary>
		IEnumerator AllyActionEffect(Core.Battle.Message.UnitAction turnAction, List<Core.Battle.Message.SpSlitName> spSplitNames)
		{
			var attackUnit = _unitView.attackUnits.FirstOrDefault((BattleAttackUnit u) => u.unit.id == turnAction.id);
			if (attackUnit == null)
			{
				Debug.LogError("AllyActionEffect, attackUnit == null, turnAction.id:" + turnAction.id);
				yield break;
			}
			//SPの場合、プレイヤー名を付ける
			string playerName = string.Empty;
			var player = _unitView.players.FirstOrDefault((BattlePlayerUnit p) => p.id == turnAction.player_id);
			if (player != null)
			{
				playerName = player.playerName.text;
			}
			var animator = attackUnit.GetComponent<Animator>();
			animator.Play("AttackUnitExpansion", 0, 0);
			var spEffect = _scene.uiEffect;
			// SP actions play a cut-in that consumes the next spIndex, then hide the acting
			// player's ability aura and the hand-card SP frame before the sub-actions run.
			if (turnAction.sp_ability_flg)
			{
				_scene.se.Play(Jalriren.Cri.CriConsts.SeBattleSystem.SkillCutin);
				yield return spEffect.ShowSpCutIn(
					playerName,
					attackUnit.unit,
					turnAction.serif,
					spSplitNames,
					spIndex++,
					_scene.sceneAssets);
				foreach (var p in _unitView.players)
				{
					if (p.id == turnAction.player_id)
					{
						p.HideAbilityAura();
						_unitView.HideHandCardsSpFrame();
					}
				}
			}
			yield return DoSubActions(turnAction);
			animator.Play("AttackUnitDefault", 0, 0);
			yield return null;
			attackUnit.Hide();
		}

		/// <summary>
		/// EnemySubActions runs as its own scene coroutine and is waited on, so the caller resumes
		/// only after the enemy's whole action.
		/// </summary>
		IEnumerator EnemyActionEffect(Core.Battle.Message.UnitAction turnAction)
		{
			var enemyUnit = _unitView.enemies.FirstOrDefault((BattleEnemyUnit u) => u.id == turnAction.id);
			if (enemyUnit == null)
			{
				Debug.LogError("EnemyActionEffect, enemyUnit == null, turnAction.id:" + turnAction.id);
				yield break;
			}
			var co = _scene.StartCoroutine(EnemySubActions(turnAction, enemyUnit));
			yield return co;
		}

		/// <summary>
		/// Sub-actions wait until the enemy reports isAttacking after the attack motion starts,
		/// checked once per frame; if that flag never turns true, this coroutine never ends.
		/// </summary>
		IEnumerator EnemySubActions(Core.Battle.Message.UnitAction turnAction, BattleEnemyUnit enemyUnit)
		{
			enemyUnit.AttackMotion();
			while (true)
			{
				if (enemyUnit.isAttacking) break;
				yield return null;
			}
			yield return DoSubActions(turnAction);
		}

		IEnumerator DoSubActions(Core.Battle.Message.UnitAction turnAction)
		{
			foreach (var action in turnAction.actions)
			{
				yield return DoSubAction(action);
			}
		}

		/// <summary>
		/// action単位で演出再生
		/// </summary>
		IEnumerator DoSubAction(Core.Battle.Message.SubAction action)
		{
			var action_type = action.action_type;
			UnityEngine.Debug.Log("DoSubAction " + action_type + " " + action.result.target_range);
			var prefab = effects.Find<GameObject>(action.graphic_prefab_path);
			BattleEffect effect = null;
			if (prefab != null)
			{
				var go = GameObject.Instantiate(prefab);
				go.name = action.graphic;
				effect = go.AddComponent<BattleEffect>();
			}
			if (prefab == null)
			{
				Debug.LogError("BattleTurnEffect.DoSubActions, prefab == null, path:" + action.graphic_prefab_path);
			}
			switch (action_type)
			{
				case Core.ActionType.PowerUp:
				case Core.ActionType.DamageCut:
				case Core.ActionType.Regene:
				case Core.ActionType.Barrier:
				case Core.ActionType.AttributeAttackUp:
				case Core.ActionType.DefenseUp:
				case Core.ActionType.AttributeDefenseUp:
				case Core.ActionType.DebuffSuccessUp:
				case Core.ActionType.DebuffResisterUp:
				case Core.ActionType.CriticalRatioUp:
				case Core.ActionType.CriticalDamageUp:
				case Core.ActionType.AdvantageAttribute:
				case Core.ActionType.DrawOne:
				case Core.ActionType.Meditation:
				case Core.ActionType.ProtectDebuff:
				case Core.ActionType.ProtectAttack:
				case Core.ActionType.ProtectAll:
					yield return SubActionFunc(action, action.result.buffs, effect, BuffTarget);
					break;
				case Core.ActionType.Attack:
					yield return SubActionFunc(action, action.result.attacks, effect, AttackTarget);
					break;
				case Core.ActionType.Heal:
					yield return SubActionFunc(action, action.result.heals, effect, HealTarget);
					break;
				case Core.ActionType.PowerDown:
				case Core.ActionType.AttributeAttackDown:
				case Core.ActionType.DamageDown:
				case Core.ActionType.DefenseDown:
				case Core.ActionType.AttributeDefenseDown:
				case Core.ActionType.CriticalRatioDown:
				case Core.ActionType.CriticalDamageDown:
				case Core.ActionType.DebuffSuccessDown:
				case Core.ActionType.DebuffResisterDown:
				case Core.ActionType.Poison:
				case Core.ActionType.DisableAdvantageAttribute:
				case Core.ActionType.SpDown:
				case Core.ActionType.SpDot:
				case Core.ActionType.SpDisable:
				case Core.ActionType.Dark:
				case Core.ActionType.Confuse:
				case Core.ActionType.Curse:
				case Core.ActionType.Targeting:
					yield return SubActionFunc(action, action.result.debuffs, effect, DebuffTarget);
					break;
				case Core.ActionType.Cure:
					yield return SubActionFunc(action, action.result.cures, effect, CureTarget);
					break;
				case Core.ActionType.Dispel:
					yield return SubActionFunc(action, action.result.dispels, effect, DispelTarget);
					break;
				default:
					Debug.LogError("unknown action_type:" + action_type);
					yield return null;
					break;
			}
		}

		/// <summary>
		/// エフェクトサイズ調整
		/// </summary>
		private void ChangeEffectScale<T>(IBattleUnit battleUnit, T action, GameObject effect) where T : Core.Battle.Message.Ability
		{
			if (action.target_type == Core.TargetType.Player && battleUnit.id != Core.App.core.player.id)
			{
				effect.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
			}
			else
			{
				effect.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Per-target arguments; index is the target's position in the result list and is always 0
		/// for Solo and Self ranges.
		/// </summary>
		private struct SubActionArgs
		{
			public IBattleUnit battleUnit;
			public Core.Battle.Message.Ability ability;
			public Core.TargetRange targetRange;
			public BattleEffect effect;
			public int index;

			public SubActionArgs(IBattleUnit battleUnit, Core.Battle.Message.Ability ability, Core.TargetRange targetRange, BattleEffect effect, int index)
			{
				this.battleUnit = battleUnit;
				this.ability = ability;
				this.targetRange = targetRange;
				this.effect = effect;
				this.index = index;
			}

			public bool IsFirst { get { return this.index == 0; } }
		}

		/// <summary>
		/// Solo and Self play targets one after another with the same effect instance, each as the
		/// first target. All and Multi give each target its own clone; every target but the last
		/// starts in parallel, the last is awaited, then the rest are awaited before the original
		/// effect is destroyed. Any other range plays nothing.
		/// </summary>
		private IEnumerator SubActionFunc<T>(Core.Battle.Message.SubAction subAction, List<T> actions, BattleEffect effect, Func<SubActionArgs, IEnumerator> actionTarget) where T : Core.Battle.Message.Ability
		{
			var target_range = subAction.result.target_range;
			int i = 0;
			switch (target_range)
			{
				case Core.TargetRange.Solo:
				case Core.TargetRange.Self:
					foreach (var a in actions)
					{
						var battleUnit = FindBattleUnit(a);
						if (battleUnit != null)
						{
							var args = new SubActionArgs(battleUnit, a, target_range, effect, 0);
							yield return actionTarget(args);
						}
						else
						{
							Debug.LogError("SubActionFunc, battleUnit == null, target_type:" + a.target_type + " id:" + a.id);
						}
					}
					break;
				case Core.TargetRange.All:
				case Core.TargetRange.Multi:
					var attackCoroutines = new List<Coroutine>();
					foreach (var a in actions)
					{
						var battleUnit = FindBattleUnit(a);
						if (battleUnit != null)
						{
							// Each target gets its own clone of the effect. If the prefab failed
							// to load, effect is null and the target plays without one.
							var cloneEffect = effect != null ? effect.Clone() : null;
							if (cloneEffect != null) cloneEffect.name = effect.name;
							var args = new SubActionArgs(battleUnit, a, target_range, cloneEffect, i);
							// With three targets, indices 0 and 1 start unawaited and index 2 is
							// awaited. The index advances even for a missing unit, so if the last
							// unit is missing no target is awaited here and only the parallel wait
							// below holds.
							if (i == actions.Count - 1) // もし最後のactionなら、awaitして
								yield return actionTarget(args);
							else// もしactionが残っているなら、それをawaitせず実行し、allactionが終わるまで保持
								attackCoroutines.Add(_scene.StartCoroutine(actionTarget(args)));
						}
						else
						{
							Debug.LogError("SubActionFunc, battleUnit == null, target_type:" + a.target_type + " id:" + a.id);
						}
						i++;
					}
					if (attackCoroutines.Count > 0)
						yield return WaitParallelCoroutines(attackCoroutines);
					// Only the shared original is destroyed here; in the Solo and Self branch the
					// original goes to the handler instead.
					if (effect != null) UnityEngine.Object.Destroy(effect.gameObject);
					break;
			}
		}

		/// <summary>
		/// Each coroutine gets a wrapper that counts up when it finishes, and waiting stops once
		/// the count reaches the list size; the order of finishing does not matter.
		/// </summary>
		private IEnumerator WaitParallelCoroutines(List<Coroutine> coroutines)
		{
			int finishCoroutineCount = 0;
			foreach (var coroutine in coroutines)
			{
				_scene.StartCoroutine(WaitCoroutine(coroutine, onFinish: () => finishCoroutineCount++));
			}
			yield return new WaitWhile(() => finishCoroutineCount < coroutines.Count);
		}

		private IEnumerator WaitCoroutine(Coroutine coroutine, System.Action onFinish)
		{
			yield return coroutine;
			onFinish();
		}

		/// <summary>
		/// Returns null after Dispose, when no unit has the id, or for a target type that is
		/// neither Player nor Enemy; callers log and skip that target.
		/// </summary>
		private IBattleUnit FindBattleUnit(Core.Battle.Message.Ability ability)
		{
			if (_unitView == null)
			{
				return null;
			}
			if (ability.target_type == Core.TargetType.Player)
			{
				return _unitView.players.FirstOrDefault((BattlePlayerUnit u) => u.id == ability.id);
			}
			else if (ability.target_type == Core.TargetType.Enemy)
			{
				return _unitView.enemies.FirstOrDefault((BattleEnemyUnit u) => u.id == ability.id);
			}
			Debug.LogError("FindBattleUnit, unknown target_type:" + ability.target_type + "id:" + ability.id);
			return null;
		}

		/// <summary>
		/// Each handler casts the ability with as, so an ability of another concrete type reaches
		/// the unit as null. The buff, debuff, cure and dispel handlers also pass the current turn.
		/// </summary>
		private IEnumerator AttackTarget(SubActionArgs args)
		{
			yield return args.battleUnit.Attacked(args.ability as Core.Battle.Message.Attack, args.targetRange, args.effect, args.IsFirst);
		}

		private IEnumerator HealTarget(SubActionArgs args)
		{
			yield return args.battleUnit.Healed(args.ability as Core.Battle.Message.Heal, args.targetRange, args.effect, args.IsFirst);
		}

		private IEnumerator BuffTarget(SubActionArgs args)
		{
			yield return args.battleUnit.Buffered(args.ability as Core.Battle.Message.Buff, _currentTurn, args.targetRange, args.effect, args.IsFirst);
		}

		private IEnumerator DebuffTarget(SubActionArgs args)
		{
			yield return args.battleUnit.Debuffered(args.ability as Core.Battle.Message.Debuff, _currentTurn, args.targetRange, args.effect, args.IsFirst);
		}

		private IEnumerator CureTarget(SubActionArgs args)
		{
			yield return args.battleUnit.Cured(args.ability as Core.Battle.Message.Cure, _currentTurn, args.targetRange, args.effect, args.IsFirst);
		}

		private IEnumerator DispelTarget(SubActionArgs args)
		{
			yield return args.battleUnit.Dispelled(args.ability as Core.Battle.Message.Dispel, _currentTurn, args.targetRange, args.effect, args.IsFirst);
		}
	}
}
