/*
 * Drives the battle screen. Static loaders fetch tips, show a loading modal, start the battle on
 * the server and load the "Battle" scene, after which Init wires the unit view, menus, buttons and
 * combo callbacks and creates a BattleClient bound to a BattleView. Hand-card taps keep at most
 * one candidate card, highlight combo frames and enemy targets, and report the selection, while
 * the decide button sends the chosen unit ids. The battle ends through result cut-ins that lead to
 * the star result on a win or back home otherwise. Pause and resume close the client and then
 * either reconnect or force the finish, with _forceFinishedBattle and _isStartResult guarding
 * these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Cri;
using Core;
using Core.Battle;
using Core.Battle.Command;
using Core.Battle.Message;
using Core.VO;
using Proxies;
using Scenes.Home;
using Shared.Modal;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
	public class BattleScene : BaseScene
	{
		[SerializeField]
		private BattleButtons buttons;
		
		[SerializeField]
		private BattleMenu menu;
		
		[SerializeField]
		private BattleCombo _combo;
		
		public BattleCombo combo
		{
			get
			{
				return _combo;
			}
		}

		
		[SerializeField]
		private BattleWaveTurn _waveTurn;

		
		public BattleWaveTurn waveTurn
		{
			get
			{
				return _waveTurn;
			}
		}

		[SerializeField]
		private BattleUIEffect _uiEffect;

		public BattleUIEffect uiEffect
		{
			get
			{
				return _uiEffect;
			}
		}

		[SerializeField]
		private BattleStarResult starResult;

		[SerializeField]
		private GameObject otherPlayersBase;

		[SerializeField]
		private GameObject otherPlayersFigureBase;

		[SerializeField]
		public List<GameObject> rgbs;

		private BattleUnitView _unitView;

		private BattleClient _client;

		private BattleSceneInfo _info;

		/// <summary>
		/// Set once by ForceFinishBattle(bool); it blocks a second finish cut-in, and while it is
		/// set Pause leaves the running coroutines (the cut-in) alone.
		/// </summary>
		private bool _forceFinishedBattle;

		public SceneAssets titleAssets { get; private set; }

		public SceneAssets stampAssets { get; private set; }

		public SceneAssets enemyIconAssets { get; private set; }

		public SceneAssets clearRewardIconAssets { get; private set; }

		public CriBattleSkillHandler skillSe { get; private set; }

		public CriBattleSeHandler se { get; private set; }

		/// <summary>
		/// Set when the star result starts; after that Pause only freezes time and Resume only
		/// restores it, without touching the connection.
		/// </summary>
		private bool _isStartResult;

		/// <summary>
		/// Dungeon tips are fetched first so the loading modal can show them while the server
		/// starts the battle; the start response goes to Load, and a failed start shows the error
		/// and returns home.
		/// </summary>
		public static void LoadAndStartBatle(int dungeon_code, List<int> support_deck_ids, List<int> support_npc_codes)
		{
			AppsFlyerManager.trackEnterBattle(dungeon_code);

			Core.App.proxy.dungeon.Tips(dungeon_code).Done(delegate(TipsResVO tipsResVO)
			{
				Core.App.layer.modal.ShowBattleLoading(tipsResVO.tips, 0f);
				Core.App.proxy.soloBattle.StartBattle(dungeon_code, support_deck_ids, support_npc_codes).Done(Load).Catch(delegate(Exception e)
				{
					BaseScene.ShowError(e);
					HomeScene.Load();
				});
			});
		}

		/// <summary>
		/// Builds the scene info from the start response: vo.ws_url becomes the server URL that
		/// CreateBattleClient later connects with, and the battle type is kept for the raid check
		/// in the result screen.
		/// </summary>
		public static void Load(BattleStartVO vo)
		{
			Core.App.proxy.dungeon.Tips(0).Done(delegate(TipsResVO tipsResVO)
			{
				Core.App.layer.modal.ShowBattleLoading(tipsResVO.tips, 0f);
				BattleSceneInfo sceneInfo = ScriptableObject.CreateInstance<BattleSceneInfo>();
				sceneInfo.connectInfo.serverURL = vo.ws_url;
				sceneInfo.battleType = vo.battle_type;
				LoadBattleScene(sceneInfo, vo);
			}).Catch(ShowError);
		}

		/// <summary>
		/// Replaces all loaded scenes; the callback hides the shared background, which FadeOut
		/// shows again, and then runs Init on the new scene.
		/// </summary>
		private static void LoadBattleScene(SceneInfo sceneInfo, BattleStartVO vo)
		{
			LoadScene("Battle", delegate(BaseScene baseScene)
			{
				BattleScene battleScene = baseScene as BattleScene;
				BattleSceneInfo battleSceneInfo = sceneInfo as BattleSceneInfo;
				Core.App.layer.background.Hide();
				battleScene.Init(battleSceneInfo, vo);
			}, SceneMode.RemoveAllScenes);
		}

		/// <summary>
		/// The asset holders are created here so they exist before Init and before the result
		/// screen loads reward icons into clearRewardIconAssets.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			stampAssets = new SceneAssets();
			titleAssets = new SceneAssets();
			enemyIconAssets = new SceneAssets();
			clearRewardIconAssets = new SceneAssets();
		}

		public void Init(BattleSceneInfo info, BattleStartVO vo)
		{
			_info = info;
			Canvas componentInParent = this.FindDeep<Canvas>("Canvas");
			Vector2 sizeDelta = componentInParent.GetComponent<RectTransform>().sizeDelta;
			// The camera's orthographic size is half the view height in world units, so this maps
			// 100 canvas units to one world unit; for example a canvas height of 1280 gives a size
			// of 6.4, a view 12.8 units tall.
			float num = sizeDelta.y / 200f;
			this.FindDeep<Camera>("SceneCamera").orthographicSize = num;
			skillSe = base.gameObject.AddComponent<CriBattleSkillHandler>();
			se = base.gameObject.AddComponent<CriBattleSeHandler>();
			BuildOtherPlayers();
			_unitView = new BattleUnitView(this);
			_unitView.players.ForEach(delegate(BattlePlayerUnit u)
			{
				u.RegisterCallback(OnClickPlayerUnit);
			});
			_unitView.enemies.ForEach(delegate(BattleEnemyUnit u)
			{
				u.RegisterCallback(OnClickEnemyOneUnit, OnLongTapEnemyUnit);
			});
			IconAssets iconAss = GetComponent<IconAssets>();
			menu.mainMenu.Init(vo, sceneAssets, iconAss, OpenSurrenderDlg);
			menu.cardDesc.Init(sceneAssets, iconAss);
			buttons.Init(vo);
			buttons.sp.SetListener(OnClickSp);
			combo.RegisterCallback(OnComboEnable, OnComboDisable);
			waveTurn.Init();
			_client = CreateBattleClient(info.connectInfo, _unitView);
		}

		/// <summary>
		/// Makes three player slots: the existing "PlayerUnit" under each base is slot 0, and slots
		/// 1 and 2 are cloned from it as prefabs, so each unit is paired with its own figure object
		/// through SetFigures.
		/// </summary>
		private void BuildOtherPlayers()
		{
			BattlePlayerUnit src = otherPlayersBase.FindDeep<BattlePlayerUnit>("PlayerUnit");
			GameObject src2 = otherPlayersFigureBase.FindDeep("PlayerUnit");
			for (int i = 0; i < 3; i++)
			{
				BattlePlayerUnit battlePlayerUnit = null;
				GameObject figures = null;
				if (i == 0)
				{
					battlePlayerUnit = src;
					figures = src2;
				}
				else
				{
					battlePlayerUnit = otherPlayersBase.AddPrefab<BattlePlayerUnit>(src.gameObject);
					figures = otherPlayersFigureBase.AddPrefab(src2);
				}
				battlePlayerUnit.SetFigures(figures);
			}
		}

		private BattleClient CreateBattleClient(ConnectInfo connectInfo, BattleUnitView unitView)
		{
			BattleView battleView = new BattleView(this, unitView);
			BattleClient battleClient = BattleClient.Create(battleView, connectInfo);
			battleClient.gameObject.transform.SetParent(base.gameObject.transform);
			return battleClient;
		}

		public override void Dispose()
		{
			Debug.Log("BattleScene.Dispose");
		}

		/// <summary>
		/// Buttons are wired before the fade, but hand-card callbacks are registered only in
		/// AfterFadeIn, after the loading modal is hidden and the enemies are shown, so cards do
		/// not react until the scene is visible.
		/// </summary>
		public override IEnumerator FadeIn()
		{
			AddButtonsCallback();
			yield return null;
			yield return fader.FadeIn();
			Core.App.layer.modal.HideLoading();
			ShowEnemyUnits();
			yield return AfterFadeIn();
		}

		private void ShowEnemyUnits()
		{
			FindDeep("Enemy2DObjects").SetActive(true);
			FindDeep("Enemies").SetActive(true);
		}

		private IEnumerator AfterFadeIn()
		{
			foreach (BattleHandCard handCard in _unitView.handCards)
			{
				handCard.RegisterCallback(OnClickHandCard, OnLongTapHandCard);
			}
			yield return null;
		}

		public override IEnumerator FadeOut()
		{
			yield return fader.FadeOut(true);
			Core.App.layer.background.Show();
		}

		public void AddButtonsCallback()
		{
			buttons.menu.SetListener(OpenMenu);
			buttons.decide.SetListener(StartToAttack);
			buttons.stamp.SetListener(OnClickStampButton);
			buttons.auto.SetListener(OnClickAuto);
		}

		/// <summary>
		/// The menu stays blocked until the tutorial is finished; until then only a notice message
		/// is shown.
		/// </summary>
		private void OpenMenu()
		{
			if (Core.App.core.player.IsTutorialFinished)
			{
				menu.mainMenu.Show();
			}
			else
			{
				Core.App.layer.modal.ShowNoticeMessage("チュートリアル中はメニューを開くことができません。");
			}
		}

		/// <summary>
		/// Yes closes the window and passes BattleClient.TryExit as the close callback; No closes
		/// it with no callback.
		/// </summary>
		private void OpenSurrenderDlg()
		{
			Core.App.layer.modal.OpenYesNoWindow("確認", "この戦闘から撤退します\n撤退すると宝箱を諦め、\nそのまま帰還します\n\n※敵の討伐数も加算されません\n撤退しますか？", delegate(YesNoWindow w)
			{
				w.Close(BattleClient.TryExit);
			}, delegate(YesNoWindow w)
			{
				w.Close(null);
			});
		}

		/// <summary>
		/// Sends the ids of all candidate hand cards as one NextUnitsCommand and deactivates the
		/// decide button right away so the same selection is not sent twice; with no candidate it
		/// only logs an error and sends nothing.
		/// </summary>
		private void StartToAttack()
		{
			List<BattleHandCard> list = _unitView.handCards.Where((BattleHandCard c) => c.candidate).ToList();
			if (list.Count() >= 1)
			{
				se.Play(CriConsts.SeBattleSystem.Card03);
				buttons.decide.SetActive(false);
				NextUnitsCommand nextUnitsCommand = new NextUnitsCommand();
				BattleEnemyUnit battleEnemyUnit = _unitView.enemies.FirstOrDefault((BattleEnemyUnit u) => u.selected) ?? _unitView.enemies.FirstOrDefault((BattleEnemyUnit u) => u.isAlive);
				if (battleEnemyUnit == null)
				{
					Debug.LogError("OnClickTable, battleEnemyUnit == null");
				}
				foreach (BattleHandCard item in list)
				{
					nextUnitsCommand.selected_unit_ids.Add(item.GetUnitID());
				}
				nextUnitsCommand.Send();
			}
			else
			{
				Debug.LogError("BattleScene.StartToAttack, candidateAllyUnits.Count < 1");
			}
		}

		private void OnClickStampButton()
		{
			menu.stampMenu.Show();
		}

		private void OnClickAuto()
		{
			new AutoCommand().Send();
		}

		private void OnClickPlayerUnit(BattlePlayerUnit battlePlayerUnit)
		{
			menu.playerDesc.Show();
		}

		private void OnClickEnemyOneUnit(BattleEnemyUnit battleEnemyUnit)
		{
			new ChangeTargetCommand(battleEnemyUnit.id).Send();
		}

		private void OnLongTapEnemyUnit(BattleEnemyUnit battleEnemyUnit)
		{
			menu.enemyDesc.Show();
		}

		/// <summary>
		/// Tapping a card that is already a candidate deselects it: its combo is unselected, target
		/// markers are hidden, the card description is hidden unless long-tap mode is on, and the
		/// now shorter, possibly empty, selection is sent; decide stays interactable only while
		/// some candidate remains.
		/// </summary>
		private void OnClickHandCard(BattleHandCard handCard, AllyUnit allyUnit)
		{
			se.Play(CriConsts.SeBattleSystem.Card02);
			if (handCard.candidate)
			{
				handCard.candidate = false;
				SendSelectingUnitsCommand();
				buttons.decide.interactable = _unitView.handCards.Any((BattleHandCard c) => c.candidate);
				combo.Unselect(allyUnit.weapon_type, true);
				_unitView.enemies.ForEach(delegate(BattleEnemyUnit e)
				{
					e.HideTargetCandidate();
				});
				if (!menu.mainMenu.isUseLongTap)
				{
					menu.cardDesc.Hide();
				}
				return;
			}
			// Any earlier candidate is dropped, and its combo is unselected, before the tapped
			// card is marked, so this path leaves exactly one candidate.
			foreach (BattleHandCard item in _unitView.handCards.Where((BattleHandCard c) => c.candidate))
			{
				item.candidate = false;
				combo.Unselect(item.GetWeaponType(), true);
			}
			handCard.candidate = true;
			if (_unitView.handCards.Any((BattleHandCard c) => c.candidate))
			{
				buttons.decide.interactable = true;
			}
			combo.Select(allyUnit.weapon_type, true);
			_unitView.enemies.ForEach(delegate(BattleEnemyUnit e)
			{
				e.HideTargetCandidate();
			});
			// Targets come from the SP ability while the current player is using SP, otherwise
			// from the normal ability; only the first enemy-targeting entry is used, and without
			// one no enemy is marked.
			UnitAbility unitAbility = (_unitView.GetCurrentPlayer().isUseSp ? allyUnit.sp_ability : allyUnit.ability);
			TargetInfo targetInfo = unitAbility.target_info.FirstOrDefault((TargetInfo t) => t.target_type == TargetType.Enemy);
			if (targetInfo != null)
			{
				// Solo and Self mark only the currently selected enemy, or none if none is
				// selected; All and Multi mark every enemy; any other range marks none.
				switch (targetInfo.target_range)
				{
				case TargetRange.Solo:
				case TargetRange.Self:
				{
					BattleEnemyUnit battleEnemyUnit = _unitView.enemies.FirstOrDefault((BattleEnemyUnit e) => e.selected);
					if (battleEnemyUnit != null)
					{
						battleEnemyUnit.ShowTargetCandidate(allyUnit.attribute_type);
					}
					break;
				}
				case TargetRange.All:
				case TargetRange.Multi:
					_unitView.enemies.ForEach(delegate(BattleEnemyUnit e)
					{
						e.ShowTargetCandidate(allyUnit.attribute_type);
					});
					break;
				}
			}
			if (!menu.mainMenu.isUseLongTap)
			{
				menu.cardDesc.Show(allyUnit);
			}
			// The selection is sent after the UI update, so the server receives the same single
			// candidate id that is now highlighted.
			SendSelectingUnitsCommand();
		}

		private void OnLongTapHandCard(AllyUnit allyUnit)
		{
			menu.cardDesc.Show(allyUnit);
		}

		/// <summary>
		/// The id list follows the order of handCards and is empty when no card is a candidate.
		/// </summary>
		private void SendSelectingUnitsCommand()
		{
			IEnumerable<int> enumerable = from c in _unitView.handCards.Where((BattleHandCard c) => c.candidate)
				select c.GetUnitID();
			new SelectingUnitsCommand(enumerable.ToList()).Send();
		}

		/// <summary>
		/// The SP button is disabled right after the command is sent, so one tap sends one
		/// SpAbilityCommand.
		/// </summary>
		public void OnClickSp()
		{
			se.Play(CriConsts.SeBattleSystem.SkillTap);
			SpAbilityCommand spAbilityCommand = new SpAbilityCommand();
			spAbilityCommand.Send();
			_unitView.sp.DisableButton();
		}

		public override IEnumerator WaitResponse(WaitForResponse waitResponse)
		{
			Debug.LogError("unknown waitType:" + waitResponse.waitType);
			yield break;
		}

		/// <summary>
		/// The combo callbacks wrap their single weapon type in a list because the unit view shows
		/// and hides frames for several types at once.
		/// </summary>
		public void OnComboEnable(WeaponType weaponType)
		{
			_unitView.ShowComboFrames(new List<WeaponType> { weaponType });
		}

		public void OnComboDisable(WeaponType weaponType)
		{
			_unitView.HideComboFrames(new List<WeaponType> { weaponType });
		}

		public void OnBattleResultCutInFinish(BattleResultInfo resultInfo)
		{
			buttons.OnBattleResultCutInFinish(resultInfo, OnEndButtonClick);
		}

		/// <summary>
		/// Time is set back to normal speed and the client is finished before leaving; a win
		/// fetches the battle result and shows the star result, while a loss goes straight home.
		/// </summary>
		public void OnEndButtonClick(BattleResultInfo resultInfo)
		{
			Time.timeScale = 1f;
			BattleClient.Finish();
			if (resultInfo.isWinner)
			{
				Core.App.proxy.battleResult.Get().Done(ShowStartResult);
			}
			else
			{
				HomeScene.Load();
			}
		}

		public void ShowStartResult(BattleResultVO vo)
		{
			_isStartResult = true;
			StartCoroutine(ShowStartResultInternal(vo));
		}

		/// <summary>
		/// Reward icons are loaded only when a clear reward exists with a positive num, and before
		/// Show so they are ready; the raid flag comes from the battle type stored at load.
		/// </summary>
		private IEnumerator ShowStartResultInternal(BattleResultVO vo)
		{
			if (vo.clear_reward != null && vo.clear_reward.num > 0)
			{
				yield return RewardVO.LoadAssets(clearRewardIconAssets, new List<RewardVO> { vo.clear_reward });
			}
			starResult.Show(vo, _info.battleType == BATTLE_TYPE.RAID, clearRewardIconAssets);
		}

		/// <summary>
		/// Asks the server whether a result exists and treats its existence as a win. The flag is
		/// only set by the overload, so overlapping calls may each query, but only the first
		/// response plays a cut-in.
		/// </summary>
		public void ForceFinishBattle()
		{
			if (!_forceFinishedBattle)
			{
				Core.App.layer.modal.ShowLoading(1.4f);
				Core.App.proxy.battleResult.Exists().Done(delegate(ExistBattleResultResVO vo)
				{
					Core.App.layer.modal.HideLoading();
					ForceFinishBattle(vo.exists);
				}).Catch(ShowError);
			}
		}

		/// <summary>
		/// Plays the win or lose cut-in once and then hands a matching result to the buttons, which
		/// call OnEndButtonClick when the player ends the battle.
		/// </summary>
		public void ForceFinishBattle(bool win)
		{
			if (_forceFinishedBattle)
			{
				return;
			}
			_forceFinishedBattle = true;
			Debug.Log("BattleScene.ForceFinishBattle");
			if (win)
			{
				StartCoroutine(uiEffect.ShowWinCutIn(delegate
				{
					OnBattleResultCutInFinish(BattleResultInfo.CreateWin());
				}));
			}
			else
			{
				StartCoroutine(uiEffect.ShowLoseCutIn(delegate
				{
					OnBattleResultCutInFinish(BattleResultInfo.CreateLose());
				}));
			}
		}

		/// <summary>
		/// Unity calls this when the app loses or regains focus on mobile; true pauses, false
		/// resumes.
		/// </summary>
		public void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				Pause();
			}
			else
			{
				Resume();
			}
		}

		/// <summary>
		/// Time is frozen either way. Before the result screen the connection is closed, and
		/// coroutines are stopped unless a forced finish is already playing its cut-in.
		/// </summary>
		private void Pause()
		{
			Time.timeScale = 0f;
			if (!_isStartResult)
			{
				if (!_forceFinishedBattle)
				{
					StopAllCoroutines();
				}
				if (_client != null)
				{
					_client.Close();
				}
				Debug.Log("applicationWillResignActive or onPause");
			}
		}

		/// <summary>
		/// Once the result screen has started, only normal time is restored. Otherwise the player's
		/// battle speed is reapplied and the server is asked whether the battle still exists: if it
		/// does, a new client is created from the stored connect info; if not, the battle is forced
		/// to finish.
		/// </summary>
		private void Resume()
		{
			if (_isStartResult)
			{
				Time.timeScale = 1f;
				return;
			}
			PlayerProxy.BattleSpeedType battle_speed_type = Core.App.core.player.player_setting.battle_speed_type;
			Time.timeScale = BattleButtons.GetTimeScale(battle_speed_type);
			Core.App.layer.modal.ShowLoading(1.4f);
			Core.App.proxy.player.ExistBattle().Done(delegate(ExistBattleResVO vo)
			{
				Core.App.layer.modal.HideLoading();
				if (vo.exists)
				{
					_client = CreateBattleClient(_info.connectInfo, _unitView);
				}
				else
				{
					ForceFinishBattle();
				}
			}).Catch(ShowError);
			Debug.Log("applicationDidBecomeActive or onResume");
		}
	}
}
