/*
 * Runs the garden screen. It fetches item masters and garden data through the server proxies,
 * loads the garden's assets, and builds the room, units and objects under gardenObjectsGO. It then
 * switches the UI between the Top, Edit, Visit and Transparent modes. The entry path is Load, then
 * LoadScene, then LoadGardenAssets, then Init. Init runs Prepare once, stores gardenVO, clears old
 * children, initialises the three views and starts the SetCurrentGarden coroutine, which fades the
 * scene in when it finishes. Edits go to the server with the raycasters turned off, and each reply
 * is mirrored into the cached gardenVO.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Jalriren.Cri;
using Core.VO;
using Core;
using Proxies;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using Consts = Jalriren.Cri.CriConsts;

namespace Scenes.Garden
{
	/// <summary>
	/// Scene controller that owns the cached garden data, the built garden children and the current
	/// view mode.
	/// </summary>
	public
	class GardenScene
		: BaseScene
	{
		[SerializeField] private GameObject gardenAreaGO;
		/// <summary>
		/// Parent of every instantiated unit and object; ClearGarden empties it, and all item
		/// lookups scan its children.
		/// </summary>
		public GameObject gardenObjectsGO;
		[SerializeField] private GameObject sceneUI;
		[SerializeField] private GameObject namePlateGO;
		[SerializeField] private GameObject scrollBarGO;
		[SerializeField] private GameObject numGO;
		[SerializeField] private GardenCamera gardenCamera;
		/// <summary>
		/// Room that is currently shown; SetCurrentGarden replaces it with rooms[0] and deactivates
		/// the previous one.
		/// </summary>
		[SerializeField] private GardenRoom room;
		[SerializeField] private GardenCounter counter;
		[SerializeField] private Text gardenName;
		[SerializeField] private GardenBackground background;
		public GardenTopView topView;
		public GardenEditView editView;
		public GardenVisitView visitView;
		public Image transparentView;
		[SerializeField] private GardenObjectMenu objectMenu;
		[SerializeField] private GardenUnitMenu unitMenu;
		[SerializeField] private GardenSelector[] selectors;
		/// <summary>
		/// Turned off together while a server request is pending, so taps cannot start a second
		/// edit.
		/// </summary>
		[SerializeField] private List<BaseRaycaster> raycasters;
		[SerializeField] private GardenRoom[] rooms;
		/// <summary>
		/// Template cloned for units whose avatar is not a default one.
		/// </summary>
		[SerializeField] private GameObject unitOrigin;
		public GardenAssets gardenAssets;
		public GardenVO gardenVO;
		/// <summary>
		/// Set by Prepare so that Init and Visit run the one-time setup only once.
		/// </summary>
		public bool prepared;
		/// <summary>
		/// Written by SetHeaderName; ChangeVisitGarden reuses it to keep the friend prefix in the
		/// header.
		/// </summary>
		public string friendName;

		/// <summary>
		/// Created in Prepare; until then PlayButtonSE does nothing.
		/// </summary>
		private CriAtomSource _source;
		public CriAtomSource source { get { return _source; } }

		/// <summary>
		/// Fetches the item masters only when the App.core cache is empty, then the garden, then
		/// builds the scene; any failure goes to ShowError.
		/// </summary>
		public static void Load()
		{
			App.layer.modal.ShowLoading(1.4f);
			if (App.core.itemMasters.Any()) {
				var proxy = App.proxy.garden.Get();
				proxy.Done(vo => {
					Load(vo);
				}).Catch(ShowError);
			} else {
				App.proxy.item.Masters().Done(vos => {
					App.core.itemMasters = vos;
					var proxy = App.proxy.garden.Get();
					proxy.Done(vo => {
						Load(vo);
					}).Catch(ShowError);
				}).Catch(ShowError);
			}
		}

		/// <summary>
		/// Replaces every loaded scene with the Garden scene, loads that garden's assets, and only
		/// then calls Init.
		/// </summary>
		public static void Load(GardenVO vo, GardenMode mode = GardenMode.Top, string friendName = "")
		{
			LoadScene("Garden", (baseScene) => {
				GardenScene scene = baseScene as GardenScene;
				scene.LoadGardenAssets(vo, () => {
					scene.Init(vo, mode, friendName);
				});
			}, SceneMode.RemoveAllScenes);
		}

		/// <summary>
		/// Runs the asset loader as a coroutine on this scene and hands onFinish to it.
		/// </summary>
		public void LoadGardenAssets(GardenVO vo, Action onFinish)
		{
			StartCoroutine(gardenAssets.Load(vo, onFinish));
		}

		/// <summary>
		/// One-time setup: a sound source on the "se_system" cue sheet that neither autoplays nor
		/// loops, the first-visit help view, and the selectors and menus, which each receive this
		/// scene.
		/// </summary>
		public void Prepare()
		{
			if (_source == null) {
				_source = gameObject.AddComponent<CriAtomSource>();
				_source.cueSheet = "se_system";
				_source.playOnStart = false;
				_source.loop = false;
			}
			if (!App.core.player.HasVisited(AppConst.SceneType.Garden)) {
				App.layer.tutorial.ShowHelpView(AppConst.SceneType.Garden, () => {});
			}
			foreach (var s in selectors)
				s.Init(this);
			objectMenu.Init(this);
			unitMenu.Init(this);
			prepared = true;
		}

		/// <summary>
		/// gardenVO must be set before SetCurrentGarden, because UpdateCount reads it. The fade-in
		/// starts only after the whole garden has been built.
		/// </summary>
		public void Init(GardenVO vo, GardenMode mode, string friendName = "")
		{
			if (!prepared) Prepare();
			gardenVO = vo;
			ClearGarden();
			InitView(vo);
			AppsFlyerManager.trackEnterGarden();
			StartCoroutine(SetCurrentGarden(vo.current_garden, mode, friendName, () => {
				StartCoroutine(FadeIn());
			}));
		}

		/// <summary>
		/// Same as Init, but with no tracking call and no fade; the mode is Visit and the friend
		/// name is empty, so the header's friend prefix is blank.
		/// </summary>
		public void Visit(GardenVO vo)
		{
			if (!prepared) Prepare();
			gardenVO = vo;
			ClearGarden();
			InitView(vo);
			StartCoroutine(SetCurrentGarden(vo.current_garden, GardenMode.Visit, "", null));
		}

		/// <summary>
		/// Drops the garden data references before the base disposal.
		/// </summary>
		public override void Dispose()
		{
			gardenAssets = null;
			gardenVO = null;
			base.Dispose();
		}

		private void InitView(GardenVO vo)
		{
			topView.Init(this, vo);
			editView.Init(this, vo);
			visitView.Init(this, vo);
		}

		public void SetEnableRaycasters()
		{
			foreach (var rc in raycasters)
				rc.enabled = true;
		}

		public void SetDisableRaycasters()
		{
			foreach (var rc in raycasters)
				rc.enabled = false;
		}

		/// <summary>
		/// Turns input back on before reporting, so a failed request does not leave the screen
		/// unresponsive; several requests use it as their Catch handler.
		/// </summary>
		public void ShowErrorMsg(Exception e)
		{
			SetEnableRaycasters();
			ShowError(e);
		}

		/// <summary>
		/// Sends the positions of items flagged updateLater in one batch. Each item's current local
		/// position first becomes its start position. Only x and z are sent, so an object at (1.5,
		/// 0, -2) becomes ObjectParam(1.5, -2, flip, id).
		/// </summary>
		public void UpdateGardenItemPos(Action onFinish)
		{
			var objectParams = gardenObjectsGO.GetComponentsInChildren<GardenObject>()
				.Where(o => o.updateLater)
				.Select(o => {
					var pos = o.transform.localPosition;
					o.SetStartPos(pos);
					return new GardenProxy.ObjectParam(pos.x, pos.z, o.flipFlg, o.vo.id);
				})
				.ToList();
			var unitParams = gardenObjectsGO.GetComponentsInChildren<GardenUnit>()
				.Where(o => o.updateLater)
				.Select(u => {
					var pos = u.transform.localPosition;
					u.SetStartPos(pos);
					return new GardenProxy.UnitParam(u.vo.id, pos.x, pos.z);
				})
				.ToList();
			// With nothing flagged, onFinish runs at once and the raycasters are left untouched.
			if (!objectParams.Any() && !unitParams.Any()) {
				onFinish();
				return;
			}
			SetDisableRaycasters();
			var proxy = App.proxy.garden.PutObjects(unitParams, objectParams);
			Action<CurrentGardenVO> onDone = (CurrentGardenVO vo) => {
				// Clears updateLater on every GardenItem child, not only on the ones sent; on
				// failure the flags stay set and onFinish is not called.
				foreach (var item in gardenObjectsGO.GetComponentsInChildren<GardenItem>())
					item.updateLater = false;
				SetEnableRaycasters();
				onFinish();
			};
			proxy.Done(onDone).Catch(ShowErrorMsg);
		}

		public GardenCamera GetGardenCamera()
		{
			return gardenCamera;
		}

		/// <summary>
		/// Unity's Destroy takes effect at the end of the frame, so the destroyed children can
		/// still be found by lookups later in the same frame.
		/// </summary>
		private void ClearGarden()
		{
			foreach (Transform child in gardenObjectsGO.transform)
				GameObject.Destroy(child.gameObject);
		}

		/// <summary>
		/// Coroutine that rebuilds the shown garden. It sets the header and counters, then the
		/// room, wall, floor and background, then the units and objects, and finally the view for
		/// the given mode.
		/// </summary>
		private IEnumerator SetCurrentGarden(CurrentGardenVO vo, GardenMode mode, string friendName = "", Action callback = null)
		{
			SetHeaderName(vo, mode, friendName);
			UpdateCount();

			GardenRoom oldRoom = room;
			// The camera scale range and room size always come from the Room1x1 definition,
			// whatever garden is loaded.
			var roomSize = GardenRoom.roomSizeDef[GardenRoom.RoomType.Room1x1];
			gardenCamera.SetScaleRange(roomSize.minScale, roomSize.maxScale, roomSize.initScale);
			GardenRoom.SetRoomSize(GardenRoom.RoomType.Room1x1);
			room = rooms[0];
			yield return gardenAssets.SetWall(vo.garden_wall, room);
			yield return gardenAssets.SetFloor(vo.garden_floor, room);
			// The old room is switched off only when it differs from rooms[0], so re-entering the
			// same room does not hide it.
			if (room != oldRoom)
				oldRoom.SetActive(false);
			room.SetActive(true);
			yield return gardenAssets.SetBg(vo.garden_background, background);

			// Units are built inactive and collected, and are shown and set walking only after
			// every object has been placed.
			var units = new List<GardenUnit>();
			foreach (var u in vo.units) {
				yield return BuildGardenUnit(u, (unit) => {
					unit.SetActive(false);
					units.Add(unit);
				});
			}
			foreach (var obj in vo.garden_objects) {
				yield return GetGardenObjectPrefab(obj, (prefab) => {
					// Each object shows its balloon on first build; if a prefab is missing, that
					// object is skipped.
					InstansiateGardenObject(obj, prefab, true);
				});
			}
			foreach (var u in units) {
				u.SetActive(true);
				u.StartToWalk(gardenCamera);
			}

			sceneUI.SetActive(true);
			// Any mode other than Edit or Visit, including Transparent, ends in the Top view.
			switch (mode) {
				case GardenMode.Edit: GoEditView(); break;
				case GardenMode.Visit: GoVisitView(); break;
				default: GoTopView(); break;
			}

			if (callback != null)
				callback();
		}

		public override IEnumerator FadeIn()
		{
			yield return fader.FadeIn();
			yield return AfterFadeIn();
		}

		private IEnumerator AfterFadeIn()
		{
			// Activates the garden area, waits one frame, then hides the shared background layer;
			// FadeOut shows that layer again.
			gardenAreaGO.SetActive(true);
			yield return null;
			App.layer.background.Hide();
		}

		public override IEnumerator FadeOut()
		{
			yield return fader.FadeOut(true);
			App.layer.background.Show();
		}

		/// <summary>
		/// In Visit mode the header is the friend name followed by the garden name in parentheses;
		/// otherwise it is the garden name alone.
		/// </summary>
		private void SetHeaderName(CurrentGardenVO vo, GardenMode mode, string friendName)
		{
			this.friendName = friendName;
			if (mode == GardenMode.Visit) {
				gardenName.text = $"{friendName}の式庵({vo.name})";
			} else {
				gardenName.text = vo.name;
			}
		}

		/// <summary>
		/// Shows the visit panel with a movable background and the name plate and scroll bar, but
		/// hides the counter; units are restarted walking.
		/// </summary>
		public void GoVisitView()
		{
			gardenMode = GardenMode.Visit;
			topView.Hide();
			editView.Hide();
			visitView.Show();
			background.movable = true;
			transparentView.SetActive(false);
			namePlateGO.SetActive(true);
			scrollBarGO.SetActive(true);
			numGO.SetActive(false);
			room.GoVisitView();
			var items = gardenObjectsGO.GetComponentsInChildren<GardenItem>();
			foreach (var item in items) {
				item.GoVisitView();
				var u = item as GardenUnit;
				if (u != null)
					u.StartToWalk(gardenCamera);
			}
		}

		/// <summary>
		/// Locks the background and removes the overlay button's listeners. The name plate, scroll
		/// bar and counter stay as the previous mode left them.
		/// </summary>
		public void GoEditView()
		{
			gardenMode = GardenMode.Edit;
			visitView.Hide();
			editView.Show();
			background.movable = false;
			transparentView.SetActive(false);
			transparentView.GetComponent<Button>().onClick.RemoveAllListeners();
			room.GoEditView();
			var items = gardenObjectsGO.GetComponentsInChildren<GardenItem>();
			foreach (var item in items) {
				item.GoEditView();
			}
		}
		/// <summary>
		/// Same as GoEditView, except that the given item, which must be a GardenUnit, switches
		/// with GoEditViewWithItemMotion.
		/// </summary>
		public void GoEditView(GardenItem item)
		{
			gardenMode = GardenMode.Edit;
			visitView.Hide();
			editView.Show();
			background.movable = false;
			transparentView.SetActive(false);
			transparentView.GetComponent<Button>().onClick.RemoveAllListeners();
			room.GoEditView();
			var items = gardenObjectsGO.GetComponentsInChildren<GardenItem>();
			foreach (var i in items) {
				if (i == item) {
					(i as GardenUnit).GoEditViewWithItemMotion();
				} else {
					i.GoEditView();
				}
			}
		}

		/// <summary>
		/// Also gives the transparent overlay's button a listener that returns here, which is how a
		/// tap leaves Transparent mode.
		/// </summary>
		public void GoTopView()
		{
			gardenMode = GardenMode.Top;
			editView.Hide();
			visitView.Hide();
			topView.Show();
			background.movable = true;
			transparentView.SetActive(false);
			transparentView.GetComponent<Button>().SetListener(() => {
				GoTopView();
			});
			namePlateGO.SetActive(true);
			scrollBarGO.SetActive(true);
			numGO.SetActive(true);
			room.GoTopView();
			var items = gardenObjectsGO.GetComponentsInChildren<GardenItem>();
			foreach (var item in items) {
				item.GoTopView();
				var u = item as GardenUnit;
				if (u != null)
					u.StartToWalk(gardenCamera);
			}
		}

		/// <summary>
		/// Hides every panel and the header widgets and shows the overlay. Leaving it relies on the
		/// listener GoTopView installed; after GoEditView that listener is gone.
		/// </summary>
		public void GoTransparentView()
		{
			gardenMode = GardenMode.Transparent;
			topView.Hide();
			editView.Hide();
			visitView.Hide();
			background.movable = false;
			transparentView.SetActive(true);
			namePlateGO.SetActive(false);
			scrollBarGO.SetActive(false);
			numGO.SetActive(false);
			// Only objects have balloons hidden here; unit balloons are left as they are.
			var objs = gardenObjectsGO.GetComponentsInChildren<GardenObject>();
			foreach (var o in objs)
				o.HideBalloon();
		}

		/// <summary>
		/// Written only by the Go*View methods; ChangeGarden reads it to choose between the
		/// friend's garden and the player's own.
		/// </summary>
		public GardenMode gardenMode { get; private set; }

		/// <summary>
		/// For example, type Object with id 7: object 7 stays movable and gets the target shader,
		/// while every other object and every unit is locked and gets the normal shader.
		/// </summary>
		public void LockGardenItems(GardenItemType type, int id)
		{
			foreach (Transform item in gardenObjectsGO.transform) {
				var gardenItem = item.GetComponent<GardenItem>();
				if (gardenItem.vo.item_type == type) {
					gardenItem.moveHandler.lockFlg = gardenItem.vo.id != id; // 選択しているものはロックしない
				} else {
					gardenItem.moveHandler.lockFlg = true;
				}
				// The move handler's trigger follows the lock flag.
				gardenItem.moveHandler.SetTrigger(gardenItem.moveHandler.lockFlg);
				if (gardenItem.moveHandler.lockFlg) {
					gardenItem.SetNormalShader();
				} else {
					gardenItem.SetTargetShader();
				}
			}
			// The edit buttons stay off until UnlockAllGardenItems turns them back on.
			editView.DisableButtons();
		}

		public void UnlockAllGardenItems()
		{
			foreach (Transform item in gardenObjectsGO.transform) {
				var gardenItem = item.GetComponent<GardenItem>();
				gardenItem.moveHandler.lockFlg = false;
				gardenItem.moveHandler.SetTrigger(false);
				gardenItem.SetNormalShader();
			}
			editView.EnableButtons();
		}

		public GardenItem[] FindGardenItems()
		{
			return gardenObjectsGO.GetComponentsInChildren<GardenItem>();
		}

		/// <summary>
		/// Hides the edit view and locks everything except the item, then opens the menu that
		/// matches the item type; any other type still locks the items but returns null with no
		/// menu shown.
		/// </summary>
		public GardenMenu ShowPlaceMenu(GardenItem item, bool initFlg = false)
		{
			editView.DisableBackButton();
			editView.Hide();
			item.PlaceStartMotion();
			GardenItemType type = item.vo.item_type;
			LockGardenItems(type, item.vo.id);
			switch (type) {
				case GardenItemType.Char:
					unitMenu.Show(item, initFlg);
					return unitMenu;
				case GardenItemType.Object:
					objectMenu.Show(item, initFlg);
					return objectMenu;
				default:
					return null;
			}
		}

		/// <summary>
		/// Counts come from the cached current_garden lists, so the counter reflects the server
		/// data last mirrored there.
		/// </summary>
		public void UpdateCount()
		{
			int maxUnitNum = gardenVO.current_garden.max_units_num;
			int unitNum = gardenVO.current_garden.units.Count();
			counter.SetUnitNum(unitNum, maxUnitNum);
			int objectNum = gardenVO.current_garden.garden_objects.Count();
			int maxObjectNum = gardenVO.current_garden.max_objects_num;
			counter.SetObjectNum(objectNum, maxObjectNum);
		}

		/// <summary>
		/// Waits a frame, then looks the prefab up in the scene's asset cache, loading it only on a
		/// miss. If it is still missing, it logs and ends without calling onFound.
		/// </summary>
		public IEnumerator GetGardenObjectPrefab(GardenObjectVO vo, Action<GameObject> onFound = null)
		{
			yield return null;
			GameObject prefab = sceneAssets.Find<GameObject>(vo.path);
			if (prefab == null) {
				yield return sceneAssets.LoadAsync(new List<string>{ vo.path }, typeof(GameObject));
				prefab = sceneAssets.Find<GameObject>(vo.path);
				if (prefab == null) {
					Debug.LogError("GardenScene.BuildGardenObject, prefab == null, path:" + vo.path);
					yield break;
				}
			}
			if (onFound != null)
				onFound(prefab);
		}

		/// <summary>
		/// Keeps the prefab's name rather than the clone name, and parents the instance with its
		/// local transform kept, so the GardenObject starts at the prefab's local placement.
		/// </summary>
		public void InstansiateGardenObject(GardenObjectVO vo, GameObject prefab, bool showBalloon = false, Action<GardenObject> onCreate = null)
		{
			var obj = GameObject.Instantiate(prefab);
			obj.name = prefab.name;
			obj.transform.SetParent(gardenObjectsGO.transform, false);
			var go = obj.transform.GetComponent<GardenObject>();
			go.Init(this, vo, gardenCamera);
			if (showBalloon) go.ShowBalloon();
			if (onCreate != null)
				onCreate(go);
		}

		/// <summary>
		/// A default avatar loads the prefab by path, always through LoadAsync. Any other avatar
		/// clones unitOrigin and lets its changer load the parts before building.
		/// </summary>
		public IEnumerator BuildGardenUnit(GardenUnitVO vo, Action<GardenUnit> onCreate = null)
		{
			yield return null;
			GardenUnit unit = null;
			if (vo.avatar.default_flg) {
				yield return sceneAssets.LoadAsync(new List<string>{vo.path}, typeof(GameObject));
				var prefab = sceneAssets.Find<GameObject>(vo.path);
				unit = CreateGardenUnitFromPrefab(vo, prefab);
			} else {
				var go = GameObject.Instantiate(unitOrigin);
				var changer = go.GetComponent<GardenAvatarChanger>();
				yield return changer.LoadAssets(vo, vo.avatar, sceneAssets);
				unit = CreateGardenUnitFromChanger(vo, changer);
			}
			if (onCreate != null)
				onCreate(unit);
		}

		/// <summary>
		/// The instance is named after the avatar code and activated only after the changer has
		/// applied the avatar.
		/// </summary>
		private GardenUnit CreateGardenUnitFromChanger(GardenUnitVO vo, GardenAvatarChanger changer)
		{
			var go = changer.gameObject;
			go.name = vo.avatar.code.ToString();
			changer.Change(vo, vo.avatar, sceneAssets);
			go.SetActive(true);
			return InitGardenUnit(vo, go);
		}

		private GardenUnit CreateGardenUnitFromPrefab(GardenUnitVO vo, GameObject prefab)
		{
			var go = GameObject.Instantiate(prefab);
			go.name = prefab.name;
			return InitGardenUnit(vo, go);
		}

		/// <summary>
		/// Each unit gets its own balloon from gardenAssets and is parented under gardenObjectsGO
		/// before Init.
		/// </summary>
		private GardenUnit InitGardenUnit(GardenUnitVO vo, GameObject unitGO)
		{
			var balloon = gardenAssets.GetBalloon();
			unitGO.transform.SetParent(gardenObjectsGO.transform, false);
			var u = unitGO.transform.GetComponent<GardenUnit>();
			u.Init(this, vo, balloon, gardenCamera);
			return u;
		}

		/// <summary>
		/// The bool passed to onFinish tells whether the unit's GameObject was replaced; a unit id
		/// not found in the scene gives (false, null).
		/// </summary>
		public IEnumerator ChangeUnitAvatar(GardenUnitVO vo, Action<bool, GardenUnit> onFinish)
		{
			var units = gardenObjectsGO.GetComponentsInChildren<GardenUnit>();
			var unit = units.FirstOrDefault(u => (u.vo as GardenUnitVO).id == vo.id);
			if (unit == null) {
				if (onFinish != null) onFinish(false, null);
				yield break;
			}
			// 前回がデフォルトで、今回もデフォルト(色違いのデフォルトアバターには対応していない)
			if (unit.IsDefault() && vo.avatar.default_flg) {
				if (onFinish != null) onFinish(false, unit);
				yield break;
			}
			// 前回も今回もデフォルトじゃない
			// なので、差し替えれば済む
			if (!unit.IsDefault() && !vo.avatar.default_flg) {
				yield return unit.changer.LoadAssets(vo, vo.avatar, sceneAssets);
				unit.changer.Change(vo, vo.avatar, sceneAssets);
				if (onFinish != null) onFinish(false, unit);
				yield break;
			}
			// 前回がデフォルトじゃないが、今回がデフォルト
			// または、前回がデフォルトで、今回がデフォルトじゃない
			// 一度削除して、追加する

			// アバター変更の場合、位置リセットされるのを避けます。
			yield return BuildGardenUnit(vo, newUnit => {
				// The old position is read inside the callback, after the new unit exists, and the
				// old GameObject is destroyed only then.
				var pos = unit.transform.localPosition;
				GameObject.Destroy(unit.gameObject);
				newUnit.SetStartPos(pos);
				if (onFinish != null) onFinish(true, newUnit);
			});
		}

		/// <summary>
		/// On success, the cached object is either updated in place or appended, and the object id
		/// is added to the current garden's entry in gardens once.
		/// </summary>
		public void PutObject(Vector2 pos, bool flip, GardenItem gardenItem, Action<GardenVO, GardenObjectVO> callback = null)
		{
			SetDisableRaycasters();
			var proxy = App.proxy.garden.PutObject(pos.x, pos.y, flip, gardenItem.vo.id);
			proxy.Done((vo) => {
				var old = gardenVO.current_garden.garden_objects.FirstOrDefault(o => o.id == vo.id);
				if (old == null) {
					gardenVO.current_garden.garden_objects.Add(vo);
				} else {
					old.flip = flip;
					old.x = pos.x;
					old.y = pos.y;
				}
				var oldIndex = gardenVO.gardens.FirstOrDefault(g => g.id == gardenVO.current_garden.id);
				if (oldIndex != null && !oldIndex.garden_object_ids.Contains(vo.id)) {
					oldIndex.garden_object_ids.Add(vo.id);
				}
				if (callback != null)
					callback(gardenVO, vo);
				SetEnableRaycasters();
			}).Catch((e) => {
				SetEnableRaycasters();
				GameObject.Destroy(gardenItem.gameObject);
				UnlockAllGardenItems();
				GoEditView();
				var maxObjectNum = gardenVO.current_garden.max_objects_num;
				App.layer.modal.ShowNoticeMessage($"すでに{maxObjectNum}個以上の置物があります。");
			});
		}

		/// <summary>
		/// The cache and scene are matched by removed_object_id from the reply, while the gardens
		/// entry uses the requested id. Inactive children are included in the search.
		/// </summary>
		public void RemoveObject(int id, Action<GardenVO> callback = null)
		{
			SetDisableRaycasters();
			var proxy = App.proxy.garden.RemoveObject(id);
			proxy.Done(vo => {
				var vo1 = gardenVO.current_garden.garden_objects.FirstOrDefault(o => o.id == vo.removed_object_id);
				if (vo1 != null) {
					gardenVO.current_garden.garden_objects.Remove(vo1);
				}
				foreach (GardenObject go in gardenObjectsGO.transform.GetComponentsInChildren<GardenObject>(true)) {
					if (go.vo.id == vo.removed_object_id)
						GameObject.Destroy(go.gameObject);
				}
				var oldIndex = gardenVO.gardens.FirstOrDefault(g => g.id == gardenVO.current_garden.id);
				if (oldIndex != null && oldIndex.garden_object_ids.Contains(id)) {
					oldIndex.garden_object_ids.Remove(id);
				}
				SetEnableRaycasters();
				if (callback != null)
					callback(gardenVO);
			}).Catch((e) => {
				ShowErrorMsg(e);
				UnlockAllGardenItems();
				GoEditView();
			});
		}

		/// <summary>
		/// The unit is appended to the cached list only when its id is new; failures are handled as
		/// in PutObject, with the notice naming max_units_num.
		/// </summary>
		public void PutUnit(Vector2 pos, GardenItem gardenItem, Action<GardenVO, GardenUnitVO> callback = null)
		{
			SetDisableRaycasters();
			var proxy = App.proxy.garden.PutUnit(gardenItem.vo.id, pos.x, pos.y);
			proxy.Done(vo => {
				var vo1 = gardenVO.current_garden.units.FirstOrDefault(u => u.id == vo.id);
				if (vo1 == null) {
					gardenVO.current_garden.units.Add(vo);
				}
				SetEnableRaycasters();
				if (callback != null)
					callback(gardenVO, vo1);
			}).Catch((e) => {
				SetEnableRaycasters();
				GameObject.Destroy(gardenItem.gameObject);
				UnlockAllGardenItems();
				GoEditView();
				var maxUnitNum = gardenVO.current_garden.max_units_num;
				App.layer.modal.ShowNoticeMessage($"すでに{maxUnitNum}体以上の式姫がいます。");
			});
		}

		/// <summary>
		/// Only the cached unit list changes; unlike RemoveObject, no GameObject is destroyed here.
		/// </summary>
		public void RemoveUnit(int id, Action<GardenVO> callback = null)
		{
			SetDisableRaycasters();
			var proxy = App.proxy.garden.RemoveUnit(id);
			proxy.Done(vo => {
				var vo1 = gardenVO.current_garden.units.FirstOrDefault(u => u.id == vo.removed_unit_id);
				if (vo1 != null) {
					gardenVO.current_garden.units.Remove(vo1);
				}
				SetEnableRaycasters();
				if (callback != null)
					callback(gardenVO);
			}).Catch((e) => {
				ShowErrorMsg(e);
				UnlockAllGardenItems();
				GoEditView();
			});
		}

		/// <summary>
		/// Turns input off and asks the server for the new floor; a failure turns input back on
		/// through ShowErrorMsg.
		/// </summary>
		public void ChangeFloor(int id, Action callback = null)
		{
			SetDisableRaycasters();
			var proxy = App.proxy.garden.ChangeFloor(id);
			proxy.Done(vo => {
				SetFloor(vo, callback);
			}).Catch(ShowErrorMsg);
		}

		private void SetFloor(GardenFloorVO vo, Action callback = null)
		{
			// An id of 0 returns early: no data is changed, the raycasters that ChangeFloor turned
			// off are turned back on, and the callback runs. The same holds for
			// SetWall and SetBg.
			if (vo.id == 0) {
				Debug.LogWarning("GardenScene.SetFloor, vo.id == 0");
				SetEnableRaycasters();
				if (callback != null) callback();
				return;
			}
			// The cached floor is replaced before the asset coroutine applies it to the current
			// room.
			gardenVO.current_garden.garden_floor = vo;
			StartCoroutine(gardenAssets.SetFloor(vo, room, callback));
		}

		/// <summary>
		/// Works the same way as ChangeFloor, for the wall.
		/// </summary>
		public void ChangeWall(int id, Action callback = null)
		{
			SetDisableRaycasters();
			var proxy = App.proxy.garden.ChangeWall(id);
			proxy.Done(vo => {
				SetWall(vo, callback);
			}).Catch(ShowErrorMsg);
		}

		private void SetWall(GardenWallVO vo, Action callback = null)
		{
			if (vo.id == 0) {
				Debug.LogWarning("GardenScene.SetWall, vo.id == 0");
				SetEnableRaycasters();
				if (callback != null) callback();
				return;
			}
			gardenVO.current_garden.garden_wall = vo;
			StartCoroutine(gardenAssets.SetWall(vo, room, callback));
		}

		/// <summary>
		/// Works the same way as ChangeFloor, for the background.
		/// </summary>
		public void ChangeBg(int id, Action callback = null)
		{
			SetDisableRaycasters();
			var proxy = App.proxy.garden.ChangeBackground(id);
			proxy.Done(vo => {
				SetBg(vo, callback);
			}).Catch(ShowErrorMsg);
		}

		private void SetBg(GardenBackgroundVO vo, Action callback = null)
		{
			if (vo.id == 0) {
				Debug.LogWarning("GardenScene.SetBg, vo.id == 0");
				SetEnableRaycasters();
				if (callback != null) callback();
				return;
			}
			gardenVO.current_garden.garden_background = vo;
			StartCoroutine(gardenAssets.SetBg(vo, background, callback));
		}

		public void ChangeGarden(int id, Action callback = null)
		{
			if (gardenMode == GardenMode.Visit) {
				ChangeVisitGarden(id, callback);
			} else {
				ChangeMyGarden(id, callback);
			}
		}

		/// <summary>
		/// Switches the player's current garden on the server and rebuilds it in Top mode.
		/// </summary>
		private void ChangeMyGarden(int id, Action callback = null)
		{
			SetDisableRaycasters();
			App.layer.modal.ShowLoading(1.4f);
			var proxy = App.proxy.garden.ChangeGarden(id);
			proxy.Done((vo) => {
				// ClearGarden runs only once the new assets are loaded, so the old garden stays on
				// screen during the load. The loading view is hidden as soon as the rebuild
				// coroutine starts, not when it ends.
				LoadGardenAssets(vo, () => {
					ClearGarden();
					gardenVO = vo;
					InitView(vo);
					StartCoroutine(SetCurrentGarden(vo.current_garden, GardenMode.Top, string.Empty, callback));
					App.layer.modal.HideLoading();
				});
			}).Catch((e) => {
				App.layer.modal.HideLoading();
				ShowErrorMsg(e);
			});
		}

		/// <summary>
		/// Fetches another garden with Get(id) and rebuilds it in Visit mode, reusing the stored
		/// friendName.
		/// </summary>
		private void ChangeVisitGarden(int id, Action callback = null)
		{
			SetDisableRaycasters();
			App.layer.modal.ShowLoading(1.4f);
			var proxy = App.proxy.garden.Get(id);
			proxy.Done((vo) => {
				LoadGardenAssets(vo, () => {
					ClearGarden();
					gardenVO = vo;
					InitView(vo);
					StartCoroutine(SetCurrentGarden(vo.current_garden, GardenMode.Visit, friendName, callback));
					App.layer.modal.HideLoading();
				});
			}).Catch((e) => {
				App.layer.modal.HideLoading();
				ShowErrorMsg(e);
			});
		}

		/// <summary>
		/// Replaces current_garden with the reset data and empties the object id list of the
		/// gardens entry with the same garden_code. It clears the children and refreshes the views
		/// and counters, without calling SetCurrentGarden or touching the raycasters.
		/// </summary>
		public void ResetGarden()
		{
			var proxy = App.proxy.garden.Reset();
			proxy.Done((vo) => {
				ClearGarden();
				gardenVO.current_garden = vo;
				var old = gardenVO.gardens.FirstOrDefault(g => g.garden_code == vo.garden_code);
				old.garden_object_ids.Clear();
				InitView(gardenVO);
				UpdateCount();
			}).Catch(ShowError);
		}

		/// <summary>
		/// Replaces the cached object, currency and upgradable lists with the reply's, upgrades
		/// every scene instance with that id, refreshes the edit view and shows a notice with the
		/// object's name.
		/// </summary>
		public void LevelUpGardenObject(int garden_object_id, Action<GardenVO> onFinish)
		{
			SetDisableRaycasters();
			var proxy = App.proxy.garden.LevelUpObject(garden_object_id);
			proxy.Done((levelUpVO) => {
				gardenVO.garden_objects = levelUpVO.garden_objects;
				gardenVO.currencies = levelUpVO.currencies;
				gardenVO.upgradable_items = levelUpVO.upgradable_items;
				var vo = gardenVO.garden_objects.Find(vo_ => vo_.id == garden_object_id);
				foreach (GardenObject go in gardenObjectsGO.GetComponentsInChildren<GardenObject>()) {
					if (go.vo.id == garden_object_id)
						go.UpgradeGardenObject(vo);
				}
				SetEnableRaycasters();
				editView.UpdateGardenVO(gardenVO);
				App.layer.modal.ShowNoticeMessage(vo.name + "がレベルアップしました。");
				onFinish(gardenVO);
			}).Catch(ShowErrorMsg);
		}

		/// <summary>
		/// The enum value is cast to the cue index; Tap is the default.
		/// </summary>
		public void PlayButtonSE(Consts.SeSystem seSystemType = Consts.SeSystem.Tap)
		{
			if (_source != null) {
				_source.Play((int)seSystemType);
			}
		}

	} // class GardenScene

} // namespace Scenes.Garden
