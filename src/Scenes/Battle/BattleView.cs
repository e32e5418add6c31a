/*
 * Receives battle server messages, records most of them in the BattleServerInfo component, and
 * hands each one to the init, turn or end effect object or applies it directly to hand cards,
 * enemies, player avatars and buttons. The InitInfo coroutine must run before any draw message,
 * because drawing looks up ally units through the stored init data. LoadAssets builds
 * de-duplicated name lists from the same init data and loads sprites and prefabs one bundle after
 * another. Wait routes each WaitForResponse by its waitType string to the matching effect and
 * falls back to the scene for any other type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Battle.Command;
using Core.Battle.Message;
using Core.Battle;
using Jalriren.Cri;

namespace Scenes.Battle
{
	public class BattleView : BaseView
	{
		public BattleUnitView unitView { get; private set; }
		private BattleServerInfo _battleServerInfo = null;
		private BattleStamp _stampMenu = null;
		private InitInfo _initInfo = null;
		private BattleCombo _combo = null;

		private BattleInitEffect _battleInitEffect;
		private BattleTurnEffect _battleTurnEffect;
		private BattleEndEffect _battleEndEffect;

		/// <summary>
		/// Looks up BattleServerInfo on the scene at first access and caches it, so each handler
		/// that records a message reuses one component.
		/// </summary>
		private BattleServerInfo battleServerInfo
		{
			get
			{
				if (_battleServerInfo == null) {
					_battleServerInfo = scene.GetComponent<BattleServerInfo> ();
				}
				return _battleServerInfo;
			}
		}

		/// <summary>
		/// The end effect is not built here; it needs the battle result and is created in
		/// BattleResultInfo.
		/// </summary>
		public BattleView (BattleScene scene, BattleUnitView unitView) : base(scene)
		{
			this.unitView = unitView;

			_stampMenu = scene.FindDeep<BattleStamp> ("Stamp");
			_combo = scene.combo;

			_battleInitEffect = new BattleInitEffect (scene, unitView);
			_battleTurnEffect = new BattleTurnEffect (scene, unitView);
		}

		/// <summary>
		/// Each effect is disposed only if still present, so this also works after
		/// StopTurnResultEffect has already released the turn effect.
		/// </summary>
		public override void Dispose ()
		{
			if (_battleInitEffect != null) {
				_battleInitEffect.Dispose ();
				_battleInitEffect = null;
			}

			if(_battleTurnEffect != null) {
				_battleTurnEffect.Dispose ();
				_battleTurnEffect = null;
			}

			if(_battleEndEffect != null) {
				_battleEndEffect.Dispose ();
				_battleEndEffect = null;
			}

			_initInfo = null;
			unitView = null;
			_stampMenu = null;
			_combo = null;
			base.Dispose ();
		}

		public IEnumerator InitInfo (InitInfo initInfo)
		{
			// The init data is stored in three places: the server info component, the local field
			// and both effects. DrawUnits later reads the local field to find ally units, so this
			// must run before cards are drawn.
			battleServerInfo.initInfo = initInfo;

			Debug.Log ("BattleView.SetBattleInfo battleInfo:" + initInfo.json);

			_initInfo = initInfo;

			_battleInitEffect.SetInitInfo (initInfo);
			_battleTurnEffect.SetInitInfo (initInfo);

			// スタンプメニューのセットアップ
			_stampMenu.Init ((scene as BattleScene).stampAssets, initInfo.stamps, initInfo.recent_stamps);

			// メニューのセットアップ
			scene.GetComponent<BattleMenu> ().ReceivedInitInfo (initInfo);
			scene.GetComponent<BattleButtons> ().ReceivedInitInfo ();
			// Card buttons stay disabled until the first DrawUnitsInfo has filled the hand.
			unitView.DisableButtons ();

			// フェードイン
			yield return scene.FadeIn ();
		}

		/// <summary>
		/// アセット読み込み
		/// </summary>
		/// <returns>The assets.</returns>
		public IEnumerator LoadAssets (InitInfo initInfo)
		{
			// 戦闘に必要なスプライトの読み込み
			var battleScene = scene as BattleScene;
			// Each yield waits for the previous load, so the bundles load strictly in order. Stamp
			// and title icons go into the BattleScene's own asset holders rather than sceneAssets.
			yield return scene.sceneAssets.LoadAssetsFromBundle (AssetBundles.Paths.char_face_icon, BuildSpriteNames (initInfo), typeof(Sprite));
			yield return scene.sceneAssets.LoadAssetsFromBundle (AssetBundles.Paths.char_sp_skill_name, BuildSpSkillNameNames (initInfo), typeof (Sprite));
			yield return scene.sceneAssets.Load (BuildBgNames (initInfo), typeof(GameObject));
			yield return scene.sceneAssets.Load (BuildEnemyNames (initInfo), typeof(GameObject));
			yield return battleScene.stampAssets.LoadAssetsFromBundle (AssetBundles.Paths.stamp, BuildStampIconNames (initInfo), typeof (Sprite));
			yield return battleScene.titleAssets.LoadAssetsFromBundle (AssetBundles.Paths.title_icon, BuildTitleNames (initInfo), typeof (Sprite));
		}

		/// <summary>
		/// Flattens every player's units into one list of face icon paths; Distinct means two units
		/// sharing an icon load it once.
		/// </summary>
		private List<string> BuildSpriteNames (InitInfo initInfo)
		{
			var allies = initInfo.players.Select (h => h.units);

			return allies.SelectMany (units => {
				return units.Select (unit => { return unit.face_icon_path; });
			}).Distinct ().ToList ();
		}

		private List<string> BuildBgNames (InitInfo initInfo)
		{
			// If the normal and boss backgrounds use the same path, the list holds a single entry.
			return new List<string> { initInfo.normalBgPath, initInfo.bossBgPath}.Distinct().ToList();
		}

		private List<string> BuildEnemyNames (InitInfo initInfo)
		{
			return initInfo.enemies.Select (e => e.graphic_path).Distinct ().ToList ();
		}

		private List<string> BuildStampIconNames (InitInfo initInfo) {
			// Owned and recent stamps can overlap, so they are concatenated before Distinct, and a
			// stamp in both lists loads once.
			return initInfo.stamps.Concat (initInfo.recent_stamps).Select(s => s.graphic_code).Distinct ().ToList ();
		}

		private List<string> BuildTitleNames (InitInfo initInfo) {
			return initInfo.players.Select(p => p.title.icon_path).Distinct ().ToList ();
		}

		private List<string> BuildEnemyFaceIconNames (InitInfo initInfo)
		{
			return initInfo.enemies.Select (e => e.face_icon_path).Distinct ().ToList ();
		}

		private List<string> BuildSpSkillNameNames (InitInfo initInfo)
		{
			var allies = initInfo.players.Select (h => h.units);

			return allies.SelectMany (units => {
				return units.Select (unit => { return unit.sp_skill_name_path; });
			}).Distinct ().ToList ();
		}

		public void TurnInitInfo (TurnInitInfo info)
		{
			// Recorded first, then forwarded to the init effect, which handles the turn start
			// presentation.
			battleServerInfo.turnInitInfo.Add (info);
			_battleInitEffect.SetTurnInitInfo (info);
		}
			
		public void PreAttackInfo (PreAttackInfo info)
		{
			battleServerInfo.preAttackInfo.Add (info);
			_battleTurnEffect.SetPreAttackInfo (info);
		}

		public void EnemyLinesInfo (EnemyLinesInfo info)
		{
			battleServerInfo.enemyLinesInfo.Add (info);
			_battleTurnEffect.SetEnemyLinesInfo (info);
		}

		public void DrawUnitsInfo (DrawUnitsInfo info)
		{
			battleServerInfo.drawUnitsInfo.Add (info);
			// The draw runs as a scene coroutine, so this method returns before the cards finish
			// moving.
			scene.StartCoroutine (StartDrawUnitsInfo (info));
		}

		/// <summary>
		/// The steps run in order: the sound plays, cards are drawn and their animations awaited,
		/// curse flags are set on the filled hand, and only then are the buttons enabled. The SP
		/// controls are told whether the current player has the SpDisable debuff, and combo frames
		/// are shown for the weapon types the combo allows.
		/// </summary>
		private IEnumerator StartDrawUnitsInfo (DrawUnitsInfo info)
		{
			(scene as BattleScene).se.Play (CriConsts.SeBattleSystem.Card01);
			yield return DrawUnits (info.draw_units);

			// デバフがかかっている呪いカードにフラグをたてなければならない
			UpdateCurseFlg (info.curse_unit_ids);
		
			// ターン開始
			unitView.EnableButtons ();
			unitView.StartHoverCards ();

			var myPlayer = unitView.GetCurrentPlayer ();
			var sp_disable = myPlayer.ContainDebuff(DebuffType.SpDisable);
			scene.GetComponent<BattleButtons> ().ReceivedDrawUnitsInfo (sp_disable);
			unitView.ShowComboFrames (_combo.GetEnableWeaponTypes ());
		}


		/// <summary>
		/// All flags are cleared first, so a card whose unit is no longer cursed ends unflagged.
		/// Ids with no matching hand card are ignored.
		/// </summary>
		private void UpdateCurseFlg (List<int> curse_unit_ids) {
			// 一度フラグを落とす
			foreach (var card in unitView.handCards) {
				card.SetCurseFlg (false);
			}

			foreach (var curse_unit_id in curse_unit_ids) {
				var card = unitView.handCards.FirstOrDefault (c =>  c.GetUnitID () == curse_unit_id);
				if(card != null) {
					card.SetCurseFlg (true);
				}
			}
		}

		/// <summary>
		/// 手札場の空カードにキャラカードをドローする
		/// </summary>
		/// <returns>The draw unit.</returns>
		/// <param name="draw_units">Draw units.</param>
		private IEnumerator DrawUnits (List<Hand> draw_units)
		{
			// 空のカードを持っているユーザーを探す
			var emptyCards = unitView.handCards.Where (c => c.IsEmpty ()).ToList ();
			Debug.Log ("BattleView.DrawUnit, emptyCards:" + emptyCards.Count.ToString () + " / " + draw_units.Count.ToString ());

			// Empty card i receives draw_units[i]. With 3 empty cards and 2 draws, the first two
			// cards are filled and the loop stops. Draws beyond the number of empty cards are
			// ignored.
			for (int i = 0; i < emptyCards.Count; i++) {
				var drawUnit = draw_units.ElementAtOrDefault (i);
				if (drawUnit == null) {
					break;
				}

				var allyUnit = _initInfo.FindAllyUnitByID (drawUnit.id);
				// An unknown unit id is logged and leaves that card empty with no delay; the next
				// draw still uses the next empty card index.
				if (allyUnit == null) {
					Debug.LogError ("BattleView.DrawUnit, allyUnit == null, unit_id:" + draw_units[i].id);
				} else {
					var emptyCard = emptyCards [i];
					// Each draw animation runs as its own coroutine, and the 0.1 second wait
					// staggers their starts.
					scene.StartCoroutine (emptyCard.Draw (allyUnit, drawUnit.sp));
					yield return new WaitForSeconds (0.1f);
				}
			}

			// カード移動終了待ち
			while (emptyCards.Count (c => c.IsAnimating ()) > 0) {
				yield return null;
			}
		}

		// ターン切り替え実行
		public void TurnResultInfo (TurnResultInfo info)
		{
			// Hover on cards stops as soon as the turn result arrives, before the turn effect
			// plays it.
			unitView.StopHoverCards ();
			battleServerInfo.turnResultInfo.Add (info);

			_battleTurnEffect.SetTurnResultInfo (info);
		}

		/// <summary>
		/// After this call, a wait_turn_effect response in Wait is logged as an error instead of
		/// being forwarded.
		/// </summary>
		public void StopTurnResultEffect () 
		{
			if (_battleTurnEffect != null) {
				_battleTurnEffect.StopEffect ();
				_battleTurnEffect.Dispose ();
				_battleTurnEffect = null;
			}
		}

		// ターン切り替え実行
		public void NextUnitsInfo (NextUnitsInfo info, Action callback)
		{
			battleServerInfo.nextUnitsInfo.Add (info);

			// The callback is passed on to the turn effect, which decides when to invoke it.
			_battleTurnEffect.SetNextUnitInfo (info, callback);
		}

		/// <summary>
		/// 選択中ユニットの情報が到着
		/// </summary>
		/// <param name="info">Info.</param>
		public void SelectingUnitsInfo (SelectingUnitsInfo info)
		{
			// Selecting-unit updates are only forwarded, not recorded in the server info.
			_battleTurnEffect.SetSelectingUnitsInfo (info);
		}

		public void ChangeTargetInfo (ChangeTargetInfo info)
		{
			// An unknown id is logged, and a dead target is ignored so the previous selection
			// stays.
			var target = unitView.enemies.FirstOrDefault (e => e.id == info.target_id);
			if (target == null) {
				Debug.LogError ("BattleView.ChangeTargetInfo, not found enemyUnit id:" + info.target_id);
				return;
			}

			if (!target.isAlive) {
				// 死んでるキャラだったらはじく
				return;
			}

			// Selection is exclusive: every enemy is cleared before the target is marked.
			unitView.enemies.ForEach (u => {
				u.selected = false;
			});

			target.selected = true;
			// The highlight uses the attribute of the candidate hand card, and it is shown only
			// when such a card exists and holds a unit.
			var attackUnitComponent = unitView.handCards.FirstOrDefault (h => h.candidate);
			if (attackUnitComponent == null) {
				// カード未選択
				return;
			}

			var unit = attackUnitComponent.GetComponent<BattleAttackUnit> ().unit;
			if (unit == null) {
				// カード未セット
				return;
			}

			var attrType = unit.attribute_type;
			target.ShowTargetCandidate (attrType);
		}

		public void SpAbilityResultInfo (SpAbilityResultInfo info)
		{
			// With the flag on, every hand card shows its SP frame and starts its SP coroutine,
			// and all enemy highlights are hidden before any are shown again.
			if (info.sp_ability_flg) {
				unitView.handCards.ForEach (c => {
					c.ShowSpFrame ();
					scene.StartCoroutine(c.StartSp());
				});

				unitView.enemies.ForEach (e => {
					e.HideTargetCandidate ();
				});

				// The early returns below also skip sp.EnableButton at the end of the method.
				var unitCard = unitView.handCards.FirstOrDefault (h => h.candidate);
				if (unitCard == null) {
					// カードが選択されていない
					return;
				}

				var unit = unitCard.GetAllyUnit ();
				if (unit == null) {
					// カードがセットされていない
					return;
				}
					
				var enemyTargetInfo = unit.sp_ability.target_info.FirstOrDefault (t => t.target_type == TargetType.Enemy);
				if (enemyTargetInfo == null) {
					// 敵の対象となるスキルでない
					return;
				}

				// Solo and Self highlight only the first entry of the enemy list, whatever its
				// state. All and Multi highlight every enemy, and other ranges highlight none.
				switch (enemyTargetInfo.target_range) {
				case TargetRange.Solo:
				case TargetRange.Self:
					var enemy = unitView.enemies.FirstOrDefault ();
					if (enemy != null) {
						enemy.ShowTargetCandidate (unit.attribute_type);
					}
					break;
				case TargetRange.All:
				case TargetRange.Multi:
					unitView.enemies.ForEach (e => {
						e.ShowTargetCandidate (unit.attribute_type);
					});
					break;
				default:
					// 処理なし
					break;
				}

			} else {
				unitView.handCards.ForEach (c => {
					c.HideSpFrame ();
				});
			}
			unitView.sp.EnableButton ();
		}

		public void SpAbilityInfo (SpAbilityInfo spAbilityInfo)
		{
			// An unknown player id is logged and nothing is shown.
			var player = unitView.players.FirstOrDefault (p => p.id == spAbilityInfo.player_id);
			if (player == null) {
				Debug.LogError ("BattleView.SpAbilityInfo, player == null, player_id:" + spAbilityInfo.player_id);
				return;
			}

			// SP発動エフェクトを実行
			if (spAbilityInfo.sp_ability_flg) {
				player.ShowAbilityAura ();
				player.ShowThinkingSpAbility ();
			} else {
				player.HideAbilityAura ();
				player.ShowThinking ();
			}
		}

		public void AutoResultInfo (AutoResultInfo autoResultInfo)
		{
			Debug.Log ("Received AutoResultInfo flg:" + autoResultInfo.auto_flg.ToString());
			scene.GetComponent<BattleButtons> ().SetAutoFlg (autoResultInfo.auto_flg);
		}

		public void StampInfo (StampInfo info)
		{
			var player = unitView.players.FirstOrDefault (p => p.id == info.player_id);
			if (player == null) {
				Debug.LogError ("BattleView.StampInfo, player == null, id:" + info.player_id);
				return;
			}

			// 自分が送ったスタンプならば、スタンプメニューに最近使ったスタンプを追加する
			if (player.id == App.core.player.id) {
				_stampMenu.UpdateUsedStamp (info);
			}

			// 使用者にスタンプを表示
			player.ShowStamp (info);
		}

		public void WaitStart (WaitStartInfo waitStartInfo)
		{
			// The duration is passed unchanged to the buttons' countdown.
			scene.GetComponent<BattleButtons> ().SetCountDown (waitStartInfo.duration);
		}

		public void SpResultInfo (SpResultInfo info)
		{
			var sp = unitView.sp;

			// Both types subtract their cost from the current points and then draw into the empty
			// cards. For example, with 5 points and a shuffle cost of 3, the count becomes 2.
			// Unlike DrawUnitsInfo, no curse flags or buttons are updated here.
			switch (info.sp_type) {
			case SpType.Shuffle:
				// ポイント消費
				sp.SetPointNum (sp.currentNum - sp.sp_points.shuffle);
				// シャッフルして再度ドロー
				scene.StartCoroutine (DrawUnits (info.draw_units));
				break;

			case SpType.DrawOne:
				// ポイント消費
				sp.SetPointNum (sp.currentNum - sp.sp_points.draw_1);
				// 1ドロー
				scene.StartCoroutine (DrawUnits (info.draw_units));
				break;

			default:
				Debug.LogError ("BattleView.SpResultInfo, unknown SpType:" + info.sp_type);
				break;
			}
		}
			
		public void BattleResultInfo(BattleResultInfo battleResultInfo)
		{
			battleServerInfo.battleResultInfo = battleResultInfo;

			// The end effect exists only from here on, so a wait_end_effect response that arrives
			// earlier is logged as an error.
			_battleEndEffect = new BattleEndEffect (scene as BattleScene, battleResultInfo);
		}

		/// <summary>
		/// Returns the same object it received, so the caller can yield on it.
		/// </summary>
		public WaitForResponse Wait(WaitForResponse waitResponse)
		{
			switch(waitResponse.waitType)
			{
			case "wait_init_effect":
				_battleInitEffect.SetWaitResponse (waitResponse);
				break;

			case "wait_turn_effect":
				if (_battleTurnEffect == null) {
					Debug.LogError ("BattleView.Wait, _battleTurnEffect == null");
				} else {
					_battleTurnEffect.SetWaitResponse (waitResponse);
				}

				break;

			case "wait_end_effect":
				if (_battleEndEffect == null) {
					Debug.LogError ("BattleView.Wait, _battleEndEffect == null");
				} else {
					_battleEndEffect.SetWaitResponse (waitResponse);
				}

				break;

			default:
				// Any other wait type is handled by the scene's own WaitResponse coroutine.
				scene.StartCoroutine (scene.WaitResponse (waitResponse));
				break;
			}

			return waitResponse;
		}
	}
}
