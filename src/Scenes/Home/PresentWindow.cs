/*
 * Lists the player's pending presents by reward type, with a separate history view, and lets them
 * be received one at a time or all together. Every fetch goes through the present proxy using the
 * current presentType filter. Reward icons are then loaded in a coroutine before the list is
 * filled. After a receive, a confirm window is shown, and player stats, tab alerts and the list
 * update from the server reply only once it closes. Charge-point rewards first pass through a
 * notice window whose cancel path skips the claim.
 */
using Core;
using Core.VO;
using Shared.Modal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Home {
	public class PresentWindow : BaseWindow {
		[SerializeField]
		GameObject presentView = default;
		[SerializeField]
		GameObject historyView = default;
		[SerializeField]
		PresentView listView = default;
		[SerializeField]
		PresentView historyListView = default;
		[SerializeField]
		Text presentNum = default;
		[SerializeField]
		Text announce = default;
		[SerializeField]
		Button receiveAllButton = default;
		[SerializeField]
		Toggle allToggle = default;
		[SerializeField]
		Image allAlert = default;
		[SerializeField]
		Toggle paymentPointToggle = default;
		[SerializeField]
		Image paymentPointAlert = default;
		[SerializeField]
		Toggle itemToggle = default;
		[SerializeField]
		Image itemAlert = default;
		[SerializeField]
		Toggle weaponToggle = default;
		[SerializeField]
		Image weaponAlert = default;
		[SerializeField]
		Toggle historyToggle = default;
		[SerializeField]
		Text historyNum = default;

		SceneAssets assets;
		Action onClose;
		Action<List<ItemVO>> onUpdateEventItemInfo;
		/// <summary>
		/// Filter of the current tab; None means every type. Fetches, single receives, receive-all
		/// and UpdateTabsAlert all read it.
		/// </summary>
		Core.RewardType presentType = Core.RewardType.None;

		public PresentWindow() {
		}

		public void Open(SceneAssets assets, Action onClose, Action<List<ItemVO>> onUpdateEventItemInfo = null) {
			// The loading overlay shown here is hidden once the presents and their icons have
			// loaded.
			App.layer.modal.ShowLoading();
			this.onClose = onClose;
			this.onUpdateEventItemInfo = onUpdateEventItemInfo;

			SetActive(true);

			LoadPresentsAndAssets(assets, (vo) => {
				Open(() => {
					App.layer.modal.HideLoading();
					App.layer.modal.HideBlankModal();
				});
				Init(vo);
				App.layer.modal.HideLoading();
			});
		}

		void LoadPresentsAndAssets(SceneAssets assets, Action<PresentsResVO> onFinish) {
			this.assets = assets;

			// If the request fails, BaseScene.ShowError handles it and onFinish is not called.
			App.proxy.present.Get(presentType)
				.Done((vo) => {
					LoadAssets(vo, () => {
						onFinish(vo);
					});
				})
				.Catch(BaseScene.ShowError);
		}

		void LoadAssets(PresentsResVO vo, Action onFinish) {
			StartCoroutine(LoadAssetsInternal(vo, onFinish));
		}

		IEnumerator LoadAssetsInternal(PresentsResVO vo, Action onFinish) {
			// Each present has one reward, and icons for every present in the reply load before
			// onFinish runs.
			yield return RewardVO.LoadAssets(assets, vo.all.Select(p => p.reward).ToList());

			onFinish?.Invoke();
		}

		public void Init(PresentsResVO vo) {
			receiveAllButton.SetListener(OnReceiveAllClick);

			UpdateTabsAlert(vo);

			allToggle.isOn = true;
			// Each tab listener acts only when its value is true, so a toggle turning off does
			// nothing. The type tabs refetch from the server, while the history tab only swaps
			// views and uses history loaded with the last fetch.
			allToggle.SetListener((e) => {
				if (e) {
					ShowPresents(Core.RewardType.None);
				}
			});

			paymentPointToggle.isOn = false;
			paymentPointToggle.SetListener((e) => {
				if (e) {
					ShowPresents(Core.RewardType.ChargePoint);
				}
			});
			itemToggle.isOn = false;
			itemToggle.SetListener((e) => {
				if (e) {
					ShowPresents(Core.RewardType.Item);
				}
			});
			weaponToggle.isOn = false;
			weaponToggle.SetListener((e) => {
				if (e) {
					ShowPresents(Core.RewardType.Weapon);
				}
			});
			historyToggle.isOn = false;
			historyToggle.SetListener((e) => {
				if (e) {
					ShowHistory();
				}
			});
			SetToggleLabelColor();
			GetComponent<Button>().SetListener(() => Close(onClose));

			SetData(vo);
			presentView.SetActive(true);
			historyView.SetActive(false);
		}

		public void SetData(PresentsResVO vo) {
			// Receive-all is enabled only when the list is not empty. The counter shows num over
			// max_num; for example, num 12 and max_num 100 gives "12/100".
			receiveAllButton.SetInteractable(vo.presents.Count > 0);
			listView.Init(vo.presents.Select(p => new PresentInfo(assets, p, OnReceiveClick)).ToList());

			presentNum.text = vo.num.ToString() + "/" + vo.max_num.ToString();
			announce.text = "最新" + vo.max_num.ToString() + "件まで受け取れます。";
			// History entries get a null receive callback.
			historyListView.Init(vo.received_presents.Select(h => new PresentInfo(assets, h, null)).ToList());
			historyNum.text = "最新" + vo.max_num.ToString() + "件まで表示されています。";
		}

		public override void Dispose() {
			base.Dispose();
		}

		void ShowHistory() {
			SetToggleLabelColor();
			historyView.SetActive(true);
			presentView.SetActive(false);
		}

		void ShowPresents(Core.RewardType presentType) {
			SetToggleLabelColor();
			// The field is set before the fetch because LoadPresentsAndAssets reads presentType
			// from the field, not from this argument.
			this.presentType = presentType;
			LoadPresentsAndAssets(assets, (vo) => {
				SetData(vo);
				presentView.SetActive(true);
				historyView.SetActive(false);
			});
		}

		void SetToggleLabelColor() {
			paymentPointToggle.SetToggleLabelColor();
			itemToggle.SetToggleLabelColor();
			weaponToggle.SetToggleLabelColor();
			allToggle.SetToggleLabelColor();
			historyToggle.SetToggleLabelColor();
		}

		void OnReceiveClick(PresentVO present) {
			// Rewards that are not charge points are received at once. Charge points go through
			// the notice window: its first callback closes the window if there is one and then
			// receives, and its second callback only closes it.
			if (present.reward.content_type != Core.RewardType.ChargePoint) {
				Receive(present);
				return;
			}

			App.layer.modal.OpenChargePointReceiveNoticeWindowIfNeeded(
				(w) => {
					if (w != null) {
						w.Close();
					}

					Receive(present);
				},
				(w) => {
					if (w != null) {
						w.Close();
					}
				});
		}

		void Receive(PresentVO present) {
			App.layer.modal.ShowLoading();
			// The current presentType is sent with the request, so the refreshed reply matches the
			// open tab.
			App.proxy.present.Receive(present.id, presentType)
				.Done((vo) => {
					ShowResult(vo, present);
				})
				.Catch(BaseScene.ShowError);
		}

		void OnReceiveAllClick() {
			// The notice is needed only when the shown list holds a charge-point present.
			if (!listView.ContainsChargePoint()) {
				ReceiveAll();
				return;
			}

			App.layer.modal.OpenChargePointReceiveNoticeWindowIfNeeded(
				(w) => {
					if (w != null) {
						w.Close();
					}

					ReceiveAll();
				},
				(w) => {
					if (w != null) {
						w.Close();
					}
				});
		}

		void ReceiveAll() {
			App.layer.modal.ShowLoading();
			App.proxy.present.ReceiveAll(presentType)
				.Done(ShowReceiveAllResult)
				.Catch(BaseScene.ShowError);
		}

		void ShowResult(PresentsResVO vo, PresentVO present) {
			App.layer.modal.OpenConfirmWindow("受取", present.title + "を受け取りました。", w => {
				// Player info, the list and the alerts update only after the confirm window
				// closes.
				w.Close(() => {
					UpdatePlayerInfo(vo);
					App.layer.modal.HideLoading();
					// The list is built once the reward icons of the presents it now holds are loaded.
					LoadAssets(vo, () => {
						SetData(vo);
						UpdateTabsAlert(vo);
					});
				});
			});
		}

		void ShowReceiveAllResult(PresentsResVO vo) {
			var text = "";
			// For example, success_num 3 and fail_num 1 gives the count line plus the over-limit
			// line. Zero successes gives the nothing-to-receive line instead.
			if (vo.success_num > 0) {
				text = vo.success_num + "件のプレゼントを受け取りました。";
			} else {
				text = "受け取り可能なプレゼントはありません。";
			}

			if (vo.fail_num > 0) {
				text += "\n所持上限を超えるため、受け取れない物があります。";
			}

			App.layer.modal.OpenConfirmWindow("一括受取", text, w => {
				w.Close(() => {
					UpdatePlayerInfo(vo);
					App.layer.modal.HideLoading();
					// The list is built once the reward icons of the presents it now holds are loaded.
					LoadAssets(vo, () => {
						SetData(vo);
						UpdateTabsAlert(vo);
					});
				});
			});
		}

		void UpdatePlayerInfo(PresentsResVO vo) {
			App.core.player.rank = vo.player.rank;
			App.core.player.stamina = vo.player.stamina;
			App.core.player.raid_point = vo.player.raid_point;
			// charge_point comes from the top level of the reply, and the other stats come from
			// its player object. The header is then redrawn, and the event items go to the
			// optional callback.
			App.core.player.charge_point = vo.charge_point;
			App.core.player.notification = vo.player.notification;
			App.layer.header.Show(true, true, true, true, TextAnchor.UpperRight);

			onUpdateEventItemInfo?.Invoke(vo.event_items);
		}

		void UpdateTabsAlert(PresentsResVO vo) {
			// With a type filter, only that type's badge is recomputed from the reply; with None,
			// all three are. allAlert always follows the server's is_exist_presents flag.
			switch (presentType) {
				case Core.RewardType.ChargePoint:
					paymentPointAlert.SetActive(vo.presents.Any(present => present.reward.content_type == Core.RewardType.ChargePoint));
					break;
				case Core.RewardType.Item:
					itemAlert.SetActive(vo.presents.Any(present => present.reward.content_type == Core.RewardType.Item));
					break;
				case Core.RewardType.Weapon:
					weaponAlert.SetActive(vo.presents.Any(present => present.reward.content_type == Core.RewardType.Weapon));
					break;
				case Core.RewardType.None:
					paymentPointAlert.SetActive(vo.presents.Any(present => present.reward.content_type == Core.RewardType.ChargePoint));
					itemAlert.SetActive(vo.presents.Any(present => present.reward.content_type == Core.RewardType.Item));
					weaponAlert.SetActive(vo.presents.Any(present => present.reward.content_type == Core.RewardType.Weapon));
					break;
				default:
					break;
			}
			allAlert.SetActive(vo.is_exist_presents);
		}
	}
}
