/*
 * Shows achievements in three term tabs (anytime, daily, weekly) and lets the player claim rewards
 * one at a time or all at once. Open shows the loading overlay and fetches the achievement list
 * from the server proxy. It then loads every reward icon in a coroutine, and only after that opens
 * the window and builds the list. Each claim goes back to the server, loads icons for the reply,
 * shows a result dialog of the claimed rewards, and rebuilds the tabs from the reply through
 * InitVO. The vo field holds the latest response; claims read from it before it is replaced.
 */
using Core;
using Core.VO;
using Proxies;
using Shared.Modal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Proxies.AchievementProxy;

namespace Scenes.Home {
	public class AchievementWindow : BaseWindow {
		[SerializeField]
		Button receiveAllButton = default;
		[SerializeField]
		ToggleGroup toggleGroup = default;
		[SerializeField]
		Toggle anytimeToggle = default;
		[SerializeField]
		Toggle dailyToggle = default;
		[SerializeField]
		Toggle weeklyToggle = default;
		[SerializeField]
		Image anytimeAchieved = default;
		[SerializeField]
		Image dailyAchieved = default;
		[SerializeField]
		Image weeklyAchieved = default;
		[SerializeField]
		AchievementView listView = default;

		[SerializeField]
		GameObject resultDialogPrefab = default;

		/// <summary>
		/// Latest server response. Claim handlers read rewards from it before InitVO replaces it
		/// with the reply.
		/// </summary>
		AchievementResVO vo;
		const string PageTitle = "実績";
		const string PageDescription = "達成して報酬を受け取ろう";

		/// <summary>
		/// Icon assets passed into Open. The reward lists and result dialogs draw from them, and
		/// Dispose releases them.
		/// </summary>
		SceneAssets assets;
		/// <summary>
		/// Called with the reply's next_achievement when a result dialog closes.
		/// </summary>
		Action<AchievementVO> onResultClose;
		Action onClose;

		public AchievementWindow() {
		}

		public void Open(SceneAssets assets, Action<AchievementVO> onResultClose, Action onClose) {
			this.onResultClose = onResultClose;
			this.onClose = onClose;

			// SetActive comes first because StartCoroutine in LoadAssets needs an active
			// GameObject. The loading overlay shown in LoadAchievementAndAssets is hidden in the
			// callback given to the base Open, after data and icons are ready.
			SetActive(true);

			LoadAchievementAndAssets(assets, (resVO) => {
				Open(() => {
					App.layer.modal.HideLoading();
					App.layer.modal.HideBlankModal();
				});
				Init(resVO);
			});
		}

		//読み込んできた実績データを読み込む
		void LoadAchievementAndAssets(SceneAssets assets, Action<AchievementResVO> onFinish) {
			this.assets = assets;
			App.layer.modal.ShowLoading();
			// If the request fails, BaseScene.ShowError handles the error and onFinish is not
			// called.
			App.proxy.achievement.Get()
				.Done((vo) => {
					LoadAssets(vo, () => {
						onFinish(vo);
					});
				})
				.Catch(BaseScene.ShowError);
		}

		// 実績に必要報酬アイコン読み込み
		void LoadAssets(AchievementResVO vo, Action onFinish) {
			StartCoroutine(LoadAssetsInternal(vo, onFinish));
		}

		IEnumerator LoadAssetsInternal(AchievementResVO vo, Action onFinish) {
			// Rewards of every achievement in all tabs are flattened into one list, so every icon
			// is ready before any tab is shown.
			yield return RewardVO.LoadAssets(assets, vo.all.SelectMany(a => a.rewards).ToList());

			onFinish?.Invoke();
		}

		void Init(AchievementResVO vo) {
			// The Anytime tab is switched on before InitVO so that ShowActive finds an active
			// toggle and shows the normal list first.
			anytimeToggle.isOn = true;
			receiveAllButton.SetListener(OnClickReceiveAll);

			InitVO(vo);
			selectFirst = anytimeToggle;
		}

		void InitVO(AchievementResVO vo) {
			this.vo = vo;
			// Each listener ignores its bool and redraws from the group's active toggle. The
			// closures capture the vo passed here, so each InitVO call binds them to that
			// response.
			anytimeToggle.SetListener((_) => ShowActive(vo));
			dailyToggle.SetListener((_) => ShowActive(vo));
			weeklyToggle.SetListener((_) => ShowActive(vo));
			// Clicking the window's own Button closes it and runs onClose.
			GetComponent<Button>().SetListener(() => Close(onClose));

			ShowActive(vo);
			ShowCount(vo);
		}

		public override void Dispose() {
			assets.Dispose();
			assets = null;
			base.Dispose();
		}

		/// <summary>
		/// The tab is chosen by the active toggle's GameObject name, so the names must stay
		/// "Anytime", "Daily" and "Weekly".
		/// </summary>
		void ShowActive(AchievementResVO vo) {
			var activeToggle = toggleGroup.ActiveToggles().FirstOrDefault();
			if (activeToggle == null) {
				Debug.LogError("AchievementScene.ShowActive, activeToggle == null");
				return;
			}

			switch (activeToggle.name) {
				case "Anytime":
					Show(vo.normals, string.Empty);
					break;
				case "Daily":
					// Integer division gives whole hours; below one hour a coarse bucket is shown.
					// For example, 5400 seconds gives hour 1, while 3599 seconds gives hour 0 and
					// minute 59, which falls in the one-hour bucket.
					var remainSeconds = vo.daily_remain_seconds;
					var hour = remainSeconds / 60 / 60;
					var minute = remainSeconds / 60 % 60;
					string timeLimit;
					if (hour > 0) {
						timeLimit = $"あと{hour:0}時間";
					} else if (minute >= 30) {
						timeLimit = "あと1時間以内";
					} else if (minute >= 15) {
						timeLimit = "あと30分以内";
					} else if (minute >= 5) {
						timeLimit = "あと15分以内";
					} else {
						timeLimit = "あと5分以内";
					}
					Show(vo.dailies, timeLimit);
					break;
				case "Weekly":
					remainSeconds = vo.weekly_remain_seconds;
					// Days are checked first, and hour is taken modulo 24. For example, 90000
					// seconds gives day 1, so only the day text shows; 7200 seconds gives day 0
					// and hour 2.
					var day = remainSeconds / 60 / 60 / 24;
					hour = remainSeconds / 60 / 60 % 24;
					minute = remainSeconds / 60 % 60;
					if (day > 0) {
						timeLimit = $"あと{day:0}日";
					} else if (hour > 0) {
						timeLimit = $"あと{hour:0}時間";
					} else if (minute >= 30) {
						timeLimit = "あと1時間以内";
					} else if (minute >= 15) {
						timeLimit = "あと30分以内";
					} else if (minute >= 5) {
						timeLimit = "あと15分以内";
					} else {
						timeLimit = "あと5分以内";
					}
					Show(vo.weeklies, timeLimit);
					break;
				default:
					Debug.LogError("error toggle, name:" + activeToggle.name);
					break;
			}
		}

		void Show(List<AchievementVO> achievements, string timeLimit) {
			OnToggle();

			listView.Show(achievements.Select(a => new AchievementInfo(assets, a, timeLimit, OnClickReceive)).ToList());
			// Receive-all is enabled only when the shown tab has at least one achievement in
			// Achieved status.
			if (achievements.Any(vo => vo.status == AchievementStatus.Achieved)) {
				receiveAllButton.SetInteractable(true);
			} else {
				receiveAllButton.SetInteractable(false);
			}
		}

		/// <summary>
		/// InitVO calls this after ShowActive, so this method's receive-all state, which comes from
		/// the anytime count alone, overrides the state Show set for the current tab.
		/// </summary>
		void ShowCount(AchievementResVO vo) {
			var normalCount = ShowCount(vo.normals, anytimeAchieved);
			ShowCount(vo.dailies, dailyAchieved);
			ShowCount(vo.weeklies, weeklyAchieved);
			receiveAllButton.SetInteractable(normalCount > 0);
		}

		int ShowCount(List<AchievementVO> achievements, Image alert) {
			var count = achievements.Count(a => a.status == AchievementStatus.Achieved);
			alert.gameObject.SetActive(count > 0);
			return count;
		}

		/// <summary>
		/// Maps the active toggle to the term sent to ReceiveAll. With no active toggle it returns
		/// None; an unknown name logs an error and falls back to Anytime.
		/// </summary>
		TermType GetTermType() {
			var activeToggle = toggleGroup.ActiveToggles().FirstOrDefault();
			if (activeToggle == null) {
				return TermType.None;
			}

			switch (activeToggle.name) {
				case "Anytime":
					return TermType.Anytime;
				case "Daily":
					return TermType.Daily;
				case "Weekly":
					return TermType.Weekly;
				default:
					Debug.LogError("error toggle, name:" + activeToggle.name);
					break;
			}
			return TermType.Anytime;
		}

		void OnToggle() {
			var toggles = new List<Toggle>() { anytimeToggle, dailyToggle, weeklyToggle };
			foreach (var toggle in toggles) {
				toggle.SetToggleLabelColor();
			}
		}

		void OnClickReceiveAll() {
			App.layer.modal.ShowLoading();
			App.proxy.achievement.ReceiveAll(GetTermType())
				.Done((vo) => { LoadAssets(vo, () => {
					List<AchievementVO> receiveds = new List<AchievementVO>();
					var toggle = toggleGroup.ActiveToggles().FirstOrDefault();

					switch (toggle.name) {
						case "Anytime":
							receiveds = this.vo.normal_achievements.Where(a => a.status == AchievementStatus.Achieved).ToList();
							break;
						case "Daily":
							receiveds = this.vo.daily_achievements.Where(a => a.status == AchievementStatus.Achieved).ToList();
							break;
						case "Weekly":
							receiveds = this.vo.weekly_achievements.Where(a => a.status == AchievementStatus.Achieved).ToList() ;
							break;
					}
					List<RewardVO> rewards = new List<RewardVO>();
					foreach (var received in receiveds) {
						rewards.AddRange(received.rewards);
					}
					OpenResultDialog(rewards, vo.next_achievement);

					UpdatePlayerInfo(vo);
					InitVO(vo);
				});
			})
				.Catch(BaseScene.ShowError);
		}

		void OnClickReceive(int id) {
			App.layer.modal.ShowLoading();
			App.proxy.achievement.Receive(id)
				.Done((vo) => {
					LoadAssets(vo, () => {
						// The claimed achievement's rewards are looked up by id in the previous
						// response. First throws if that id is absent.
						List<RewardVO> rewards = this.vo.all.Where(a => a.id == id).First().rewards;
						OpenResultDialog(rewards, vo.next_achievement);
						UpdatePlayerInfo(vo);
						InitVO(vo);
					});
				})
				.Catch(BaseScene.ShowError);
		}

		void OpenResultDialog(List<RewardVO> rewards, AchievementVO nextVO) {
			// The dialog lists one entry per reward, and closing it passes nextVO on to
			// onResultClose.
			var window = BuildFromPrefab<AchievementResultDialog>(resultDialogPrefab);
			window.Open(rewards.Select(r => new AchievementResultInfo(assets, r)).ToList(), () => {
				onResultClose?.Invoke(nextVO);
			});
		}

		void UpdatePlayerInfo(AchievementResVO vo) {
			// Only the notification state is copied from the reply into the global player.
			App.core.player.notification = vo.player.notification;
		}
	}
}
