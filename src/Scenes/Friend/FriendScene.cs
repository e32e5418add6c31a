/*
 * Runs the friend screen: it fetches the friend data and loads the scene. It then loads the title
 * icon sprites for every listed player, and only after that wires up the UI in Init. A
 * FriendsResVO holds three lists (friends, sent applications and received approvals), shown one at
 * a time by the active toggle and the visible sort button. Each row action opens the shared
 * FriendDialogView. Confirming sends a request, and the response goes to InitVO, which rebinds the
 * listeners to the new data and redraws the current tab.
 */
using Core;
using Core.VO;
using Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using Scenes.Profile;

namespace Scenes.Friend {

	public class FriendScene : BaseScene {

		[SerializeField] private Text num;
		[SerializeField] private Button ascButton;
		[SerializeField] private Button descButton;
		[SerializeField] private FriendListView listView;
		[SerializeField] private ToggleGroup toggleGroup;
		[SerializeField] private Toggle friendToggle;
		[SerializeField] private Toggle applyToggle;
		[SerializeField] private Toggle approvalToggle;
		[SerializeField] private GameObject approvalAlert;
		[SerializeField] private Button searchButton;

		[SerializeField] private FriendSearchDialogView searchDialogView;
		[SerializeField] private FriendDialogView friendDialog;
		
		private const string PageTitle = "フレンド";
		private const string PageDescription = "フレンドといっしょに遊ぼう";

		private CriAtomSource cri;
		
		public static void Load() {
			// The loading overlay appears before the request; on success the scene loads with the
			// response, and on failure ShowError runs.
			App.layer.modal.ShowLoading(1.4f);
			App.proxy.friend.Get()
			.Done(LoadWithVO)
			.Catch(ShowError);
		}
		
		public static void LoadWithVO (FriendsResVO vo)
		{
			// The load replaces all open scenes, then passes the response to the new FriendScene
			// instance.
			LoadScene ("Friend", baseScene => {
				var scene = baseScene as FriendScene;
				scene.LoadAssets(vo);
			}, SceneMode.RemoveAllScenes);
		}

		public void LoadAssets(FriendsResVO vo) {
			StartCoroutine(LoadAssetsInternal(vo));
		}

		private IEnumerator LoadAssetsInternal(FriendsResVO vo) {
			var names = BuildSpriteAssetNames(vo);
			yield return sceneAssets.LoadAssetsFromBundle (AssetBundles.Paths.title_icon, names, typeof (Sprite));
			// Init runs only after the sprites finish loading, so TitleIcon can find them when
			// rows and dialogs appear.
			Init(vo);
		}

		public List<string> BuildSpriteAssetNames(FriendsResVO vo) {
			List<string> spriteAssetNames = new List<string>();
			// Icon paths from all three lists are merged without duplicates. For example, friends
			// with a, a, b, applicants with b and approvals with c give a, b, c.
			spriteAssetNames.AddRange(vo.friends.Select(friendVO => friendVO.title.icon_path).Distinct().ToList());
			spriteAssetNames.AddRange(vo.application_players.Select(friendVO => friendVO.title.icon_path).Distinct().ToList());
			spriteAssetNames.AddRange(vo.approval_players.Select(friendVO => friendVO.title.icon_path).Distinct().ToList());
			return spriteAssetNames.Distinct().ToList();
		}

		public void Init(FriendsResVO vo) {
			// The sound source is added once and reused if Init runs again.
			if (cri == null) {
				cri = gameObject.AddComponent<CriAtomSource>();
				cri.cueSheet = "se_system";
				cri.playOnStart = false;
				cri.loop = false;
			}

			SetCommonCamera();
			listView.Init(sceneAssets);
			searchDialogView.Init((profileId) => OnClickSearch(profileId));
			searchButton.SetListener(() => searchDialogView.Show());
			InitVO(vo);
			// On the first visit the help view is shown, and the fade-in is passed to it as its
			// callback instead of starting at once.
			if (!App.core.player.HasVisited (AppConst.SceneType.Friend)) {
				App.layer.tutorial.ShowHelpView (AppConst.SceneType.Friend, () => StartCoroutine(FadeIn()));
			} else {
				StartCoroutine(FadeIn());
			}
		}

		public void InitVO(FriendsResVO vo) {
			// These lambdas capture this vo, which is why each server response goes back through
			// InitVO; otherwise sorting and tab switches would redraw the old lists.
			ascButton.SetListener(() => OnClickSort(vo, ascButton));
			descButton.SetListener(() => OnClickSort(vo, descButton));
			friendToggle.SetListener(_ => ShowActive(vo));
			applyToggle.SetListener(_ => ShowActive(vo));
			approvalToggle.SetListener(_ => ShowActive(vo));
			ShowActive(vo);
			// The alert shows whenever approval_players is not empty.
			approvalAlert.SetActive(vo.approval_players.Count > 0);
		}

		public override void Dispose () {
			base.Dispose ();
		}

		public override IEnumerator FadeIn() {
			App.layer.menu.ShowMenuButton(string.Empty);
			ShowTitle(PageTitle, PageDescription, Scenes.Home.HomeScene.Load);
			yield return fader.FadeIn();
		}

		public override IEnumerator FadeOut() {	
			HideTitle();
			yield return fader.FadeOut(true);
		}

		private void ShowActive(FriendsResVO vo) {
			// Reads the selected tab from the toggle group. If none is active, an error is logged
			// and the list stays as it is.
			Toggle activeToggle = toggleGroup.ActiveToggles().FirstOrDefault();
			if (activeToggle == null) {
				UnityEngine.Debug.LogError("PresentScene.ShowActive, activeToggle == null");
				return;
			}

			OnToggle();
			// The flag comes from which sort button is visible. Tapping AscButton hides it and
			// shows DescButton, so true is passed and the highest last_accessed_seconds come
			// first.
			bool sortOrder = descButton.IsActive();

			// The case labels must match the toggle GameObject names. The counter shows count over
			// limit, so FriendNum 12 with max_friend_num 50 shows 12/50.
			switch (activeToggle.name) {
			case "Friend":
				num.text = vo.FriendNum + "/" + vo.max_friend_num;
				listView.ShowFriend(vo.friends, sortOrder, OnPanelTap, OnClickRemoveFriend);
				break;
			case "Apply":
				num.text = vo.ApplicationNum + "/" + vo.max_friend_application_num;
				listView.ShowApply(vo.application_players, sortOrder, OnPanelTap, OnClickRemoveApply);
				break;
			case "Approval":
				num.text = vo.ApprovalNum + "/" + vo.max_friend_approval_num;
				listView.ShowApproval(vo.approval_players, sortOrder, OnPanelTap, OnClickAcceptApproval, OnClickRejectApproval);
				break;
			default:
				UnityEngine.Debug.LogError("PresentScene.ShowActive, toggleName: " + activeToggle.name);
				break;
			}
		}

		public void OnClickSearch(string profileId) {
			// Closes the search dialog before the request; the player found is then offered in a
			// Send confirmation.
			searchDialogView.SetActive(false);
			App.proxy.friend.Search(profileId)
				.Done(vo => StartCoroutine(LoadSearchResultAsset(vo)))
				.Catch(ShowError);
		}

		private IEnumerator LoadSearchResultAsset(FriendVO vo) {
			// Only the searched player's icon is loaded, and only if the scene assets don't hold
			// it yet.
			if (!sceneAssets.Keys.Contains(vo.title.icon_path)) {
				var names = new List<string>(){ vo.title.icon_path };
				yield return sceneAssets.LoadAssetsFromBundle (AssetBundles.Paths.title_icon, names, typeof (Sprite));
			}

			friendDialog.Show(vo, TitleIcon(vo), FriendDialogView.DialogType.Send, (returnVO, returnMessage) => {
				// Sends the application for the confirmed record, and InitVO then rebuilds the
				// screen from the response.
				App.proxy.friend.AddApplication(returnVO.id)
				.Done(resVO => {
					App.layer.modal.ShowSuccessMessage (returnMessage);
					InitVO(resVO);
				})
				.Catch(ShowError);
			});
		}

		public void OnPanelTap(FriendVO vo) {
			// cri exists only after Init has run; the number picks a cue from the se_system sheet.
			if (cri != null) {
				cri.Play (1);
			}
			friendDialog.ShowDetail (vo, TitleIcon (vo), FriendDialogView.DialogType.Detail, returnVO => {
				App.layer.modal.ShowLoading(0);
				// Opens the profile on top of this scene, with a callback that unloads it, and
				// hides the dialog right after the load starts.
				ProfileScene.Load(returnVO.id, () => StartCoroutine(Unload("Profile")), SceneMode.Additional);
				friendDialog.Hide ();
			});
		}

		public void OnClickAcceptApproval(FriendVO vo) {
			if (cri != null) {
				cri.Play (3);
			}
			friendDialog.Show(vo, TitleIcon(vo), FriendDialogView.DialogType.Approval, (returnVO, returnMessage) => {
				// The accept, remove, cancel and reject handlers share one pattern: play a cue,
				// confirm in the dialog, call the server, show the stored message and rebuild from
				// the response.
				App.proxy.friend.AcceptApproval(returnVO.id)
					.Done(resVO => {
					App.layer.modal.ShowSuccessMessage (returnMessage);
					InitVO(resVO);
				})
					.Catch(ShowError);
			});
		}

		public void OnClickRemoveFriend(FriendVO vo) {
			if (cri != null) {
				cri.Play (6);
			}
			friendDialog.Show(vo, TitleIcon(vo), FriendDialogView.DialogType.Remove, (returnVO, returnMessage) => {
				App.proxy.friend.RemoveFriend(returnVO.id)
					.Done(resVO => {
					App.layer.modal.ShowSuccessMessage (returnMessage);
					InitVO(resVO);
				})
					.Catch(ShowError);
			});
		}

		public void OnClickRemoveApply(FriendVO vo) {
			if (cri != null) {
				cri.Play (6);
			}
			friendDialog.Show(vo, TitleIcon(vo), FriendDialogView.DialogType.Cancel, (returnVO, returnMessage) => {
				App.proxy.friend.RemoveApplication(returnVO.id)
					.Done(resVO => {
					App.layer.modal.ShowSuccessMessage (returnMessage);
					InitVO(resVO);
				})
					.Catch(ShowError);
			});
		}

		public void OnClickRejectApproval(FriendVO vo) {
			if (cri != null) {
				cri.Play (6);
			}
			friendDialog.Show(vo, TitleIcon(vo), FriendDialogView.DialogType.Deny, (returnVO, returnMessage) => {
				App.proxy.friend.RejectApproval(returnVO.id)
					.Done(resVO => {
					App.layer.modal.ShowSuccessMessage (returnMessage);
					InitVO(resVO);
				})
					.Catch(ShowError);
			});
		}

		private Sprite TitleIcon(FriendVO vo) {
			// Finds a sprite that LoadAssetsInternal or LoadSearchResultAsset loaded, keyed by its
			// icon path.
			return sceneAssets.Find<Sprite>(vo.title.icon_path);
		}

		/// <summary>
		/// Restyles all three tabs. The selected tab gets a white label and its Child object moved
		/// under its Checkmark. The other tabs get the colour 0x323232FF and their Child moved back
		/// under the toggle.
		/// </summary>
		private void OnToggle() {
			List<Toggle> toggles = new List<Toggle>() { friendToggle, applyToggle, approvalToggle };
			foreach (Toggle toggle in toggles) {
				RectTransform child = toggle.gameObject.FindDeep<RectTransform>("Child");
				RectTransform checkmark = toggle.gameObject.FindDeep<RectTransform>("Checkmark");

				if (toggle.isOn) {
					toggle.gameObject.FindDeep<Image>("Label").color = Color.white;
					if (child != null) {
						// Passing false keeps the child's local position, rotation and scale
						// relative to its new parent.
						child.transform.SetParent(checkmark.transform, false);
					}
				} else {
					toggle.gameObject.FindDeep<Image>("Label").color = 0x323232FF.ToColor();
					if (child != null) {
						child.transform.SetParent(toggle.transform, false);
					}
				}
			}
		}

		private void OnClickSort(FriendsResVO vo, Button sortButton) {
			// A tapped sort button is swapped for the other one, matched by GameObject name. A
			// button with any other name changes nothing here but still redraws the list.
			switch (sortButton.name) {
			case "AscButton":
				ascButton.SetActive(false);
				descButton.SetActive(true);
				break;
			case "DescButton":
				ascButton.SetActive(true);
				descButton.SetActive(false);
				break;
			}

			ShowActive(vo);
		}
	}
}
