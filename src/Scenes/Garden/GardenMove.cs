/*
 * Handles pointer input on one garden item: taps, long presses and drags, moving the item over the
 * room floor and detecting overlaps with other items. Pointer down arms a long-press deadline that
 * Update fires after intervalAction seconds, and the long-press listener opens the place menu for
 * edit-movable items unless a drag has begun. Drags raycast the pointer, shifted by the offset
 * captured on pointer down, onto the GardenRoom layer and move the item there. Trigger callbacks
 * set the conflict flag while dragging, and OnEndDrag uses it to either send the item back or
 * commit its new position. SetGardenCamera and SetGardenItem must be called before input arrives,
 * since the handlers dereference both.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Shared;
using Shared.Modal;
using Core;
using Core.VO;

namespace Scenes.Garden
{
	public class GardenMove : BaseScript,
		IPointerClickHandler,
		IBeginDragHandler,
		IDragHandler,
		IEndDragHandler,
		IPointerDownHandler,
		IPointerUpHandler
	{
		private GardenScene _scene;
		private Camera _gardenCamera;
		private GardenItem _gardenItem;
		/// <summary>
		/// One-bit mask for the GardenRoom layer, so the drag ray in SetPos hits only the room
		/// floor.
		/// </summary>
		private int layerMask;

		/// <summary>
		/// While true, most handlers return early, but pointer-down and drag flags are still
		/// updated first.
		/// </summary>
		public bool lockFlg = false;

		public UnityEvent onLongPress = new UnityEvent();
		public UnityEvent onPointerDown = new UnityEvent();

		/// <summary>
		/// Seconds between pointer down and the long-press event.
		/// </summary>
		public float intervalAction = 0.4f;
		/// <summary>
		/// Absolute realtimeSinceStartup value at which Update fires onLongPress.
		/// </summary>
		private float nextTime;
		/// <summary>
		/// Time of the last unit tap; Update resets tapCount once more than 5 seconds pass without
		/// another tap.
		/// </summary>
		private float startTapTime;
		/// <summary>
		/// Set by the long-press listener so the click raised on release is not also treated as a
		/// tap; OnPointerClick clears it.
		/// </summary>
		private bool longPressed;
		private int tapCount;

		public bool pressed { get; private set; }
		public bool dragged { get; private set; }
		public bool endDragged { get; private set; }
		/// <summary>
		/// True while a dragged item overlaps a blocking collider; OnEndDrag reads it and clears
		/// it.
		/// </summary>
		public bool conflict { get; private set; }

		private GardenMenu _menu;
		/// <summary>
		/// The place menu's disable and enable decide-button actions, run by Conflict and Avoid;
		/// both are null when no menu is open.
		/// </summary>
		private Action _onEnter;
		private Action _onExit;

		/// <summary>
		/// Screen-space gap between the item's projected position and the pointer at press time, so
		/// the item does not jump onto the pointer. Example: item projects to (400,300), pointer at
		/// (410,320), offset is (-10,-20).
		/// </summary>
		private Vector3 offsetPos;
		/// <summary>
		/// Local position of a unit when a non-edit drag begins, restored if the drop conflicts.
		/// </summary>
		private Vector3 startDragPos;

		protected GardenScene scene
		{
			get
			{
				if (_scene == null)
					_scene = GetComponentInParent<GardenScene>();

				return _scene;
			}
		}

		protected override void Awake()
		{
			// Example: if the layer index is 9, the mask is 1 << 9 = 512.
			layerMask = 1 << LayerMask.NameToLayer("GardenRoom");

			// pointerDown から 一定時間経ったらイベント発行する設定
			onLongPress.AddListener(() =>
			{
				// Set before the lock check so a locked item's following click still sees and
				// clears it.
				longPressed = true;

				if (lockFlg)
					return;

				// A long press that lands during a drag is cancelled rather than opening the menu.
				if (dragged)
				{
					longPressed = false;
					return;
				}

				if (_gardenItem.editMovable)
					ShowPlaceMenu();
			});
		}

		protected override void Start()
		{
			var rb = GetComponent<Rigidbody>();

			if (rb == null)
				rb = gameObject.AddComponent<Rigidbody>();

			rb.isKinematic = true;
			rb.useGravity = false;
		}

		protected override void Update()
		{
			// Fires once per press: pressed is cleared here, and OnPointerUp clears it too, so
			// releasing before the deadline cancels the long press.
			if (pressed && nextTime < Time.realtimeSinceStartup)
			{
				onLongPress.Invoke();
				pressed = false;
			}

			if (tapCount > 0)
			{
				var diff = Time.realtimeSinceStartup - startTapTime;
				if (diff > 5)
					ResetTapCount();
			}
		}

		public override void Dispose()
		{
			_scene = null;
			_gardenCamera = null;
			_gardenItem = null;

			if (onLongPress != null)
				onLongPress.RemoveAllListeners();

			onLongPress = null;

			if (onPointerDown != null)
				onPointerDown.RemoveAllListeners();

			onPointerDown = null;

			_menu = null;
			_onEnter = null;
			_onExit = null;
		}

		public void SetGardenCamera(GardenCamera c)
		{
			// Keeps the Camera exposed by GardenCamera, used for WorldToScreenPoint and
			// ScreenPointToRay.
			_gardenCamera = c.target;
		}

		public void SetGardenItem(GardenItem i)
		{
			_gardenItem = i;
		}

		public void OnPointerClick(PointerEventData e)
		{
			if (lockFlg)
			{
				longPressed = false;
				return;
			}

			// Edit-movable items ignore clicks; other items run TapAction only when the click
			// ended no long press or drag.
			if (_gardenItem.editMovable)
			{
			}
			else
			{
				//タップアクション実行
				if (longPressed == false && endDragged == false && dragged == false)
					TapAction();
			}

			// endDragged stays true from OnEndDrag until this click or the next pointer down,
			// which keeps the post-drag click from counting as a tap.
			longPressed = false;
			endDragged = false;
		}

		public void ResetTapCount()
		{
			tapCount = 0;
		}

		private void TapAction()
		{
			if (_gardenItem.actionType == GardenActionType.Unit)
			{
				TapUnit();
			}
			else
			{
				TapGardenObject();
			}
		}

		private void TapUnit()
		{

			// Tapping a unit first frees whatever it was occupying.
			ClearOccupied();

			var unit = _gardenItem as GardenUnit;
			if (unit == null)
				return;

			var v = unit.vo as GardenUnitVO;

			// Only motions whose pattern matches this unit are candidates. The tap is counted
			// first, so the first tap sends 1.
			var units = scene.gardenVO.motions.unit.Where(u => u.pattern == v.motion_pattern).ToList();
			var walker = unit.GetComponent<GardenWalker>();
			tapCount++;
			walker.ShowRandomAction(units, v.trans_tap_num, tapCount);
			// Restarts the 5-second window, so taps each within 5 seconds of the previous one keep
			// raising the count.
			startTapTime = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Releases the unit's occupied item: another unit is unlinked, its balloon hidden and its
		/// walker restarted, while an object gets Leave with the default state, which frees both
		/// seats of a two-seat object. The unit's own link is cleared even when nothing was
		/// occupied.
		/// </summary>
		private void ClearOccupied()
		{
			var unit = _gardenItem as GardenUnit;
			if (unit == null)
				return;

			var occupiedItem = unit.GetOccupiedItem();
			if (occupiedItem != null)
			{
				//GardenUnitだったら、GardenWalker AutoStartを呼び出す
				var gardenUnit = occupiedItem as GardenUnit;
				if (gardenUnit != null)
				{
					gardenUnit.SetOccupiedItem(null);
					gardenUnit.balloon.Hide();
					var walker = occupiedItem.GetComponent<GardenWalker>();
					walker.AutoStart(3);
				}

				var gardenObject = occupiedItem as GardenObject;
				if (gardenObject != null)
				{
					gardenObject.Leave();
				}
			}

			unit.SetOccupiedItem(null);
		}


		private void TapGardenObject()
		{
			if (scene.gardenMode == GardenMode.Visit)
				return;

			var gardenObject = _gardenItem as GardenObject;

			if (gardenObject == null)
				return;

			var v = gardenObject.vo as GardenObjectVO;

			if (v == null)
				return;

			// Only generator objects react to a tap.
			switch (v.garden_object_type)
			{
				case GardenObjectType.Upgradable:
					break;

				case GardenObjectType.Generatable:
					Generate(v, gardenObject);
					break;
			}
		}

		/// <summary>
		/// Objects at level 0 or below are skipped. The grade entry whose level equals the current
		/// level gives the price; no entry means the object is at its maximum level and a notice is
		/// shown.
		/// </summary>
		private void Upgrade(GardenObjectVO vo, GardenObject obj) {
			if (vo.level <= 0)
				return;

			var gardenVO = scene.gardenVO;

			var grade_master = gardenVO.garden_object_grade_masters.FirstOrDefault(m => m.level == vo.level);

			if (grade_master == null)
				App.layer.modal.ShowNoticeMessage("レベルが最大です。");
			else
			{
				if (IsEnableToUpgrade(grade_master, gardenVO.currencies))
				{
					App.layer.modal.OpenYesNoWindow("レベルアップ", vo.name + "をレベルアップしますか？", delegate (YesNoWindow w)
					{
						LevelUpGardenObject(vo, obj);
						w.Close();
					}, delegate (YesNoWindow w)
					{
						w.Close();
					});
				}
				else
				{
					App.layer.modal.ShowNoticeMessage("レベルアップするためには" + grade_master.prices + "が必要です。");
				}
			}
		}

		private void LevelUpGardenObject(GardenObjectVO vo, GardenObject obj)
		{
			scene.SetDisableRaycasters();
		}

		/// <summary>
		/// Each currency must cover its price, and an equal amount passes. Example: a gold price of
		/// 5 passes with 5 gold and fails with 4.
		/// </summary>
		private static bool IsEnableToUpgrade(GardenObjectGradeVO grade_master, GardenCurrencyVO currencies)
		{
			if (grade_master.gold > currencies.gold)
				return false;

			if (grade_master.silver > currencies.silver)
				return false;

			if (grade_master.bronze > currencies.bronze)
				return false;

			return true;
		}


		/// <summary>
		/// 収穫
		/// </summary>
		/// <param name="vo">Vo.</param>
		/// <param name="obj">Object.</param>
		private void Generate(GardenObjectVO vo, GardenObject obj)
		{
			// The sound plays before any check, so refused taps still give feedback.
			obj.PlayTapSe();

			if (!obj.canGetProducts) {
				App.layer.modal.ShowNoticeMessage("生産中です");
				return;
			}

			// APの収穫で最大APになってしまう場合は出来ないようにする
			if (vo.product_type == GardenProductType.AP) {
				if (App.core.player.stamina.stamina >= App.core.player.stamina.max_stamina) {
					App.layer.modal.ShowNoticeMessage ("APが最大のため、収穫できません");
					return;
				}
			} else if (vo.product_type == GardenProductType.RP) {
				if (App.core.player.raid_point.raid_point >= AppConst.MaxRaidPoint) {
					App.layer.modal.ShowNoticeMessage ("RPが最大のため、収穫できません");
					return;
				}
			}

			// Raycasters stay disabled while the request is in flight and are re-enabled in the
			// success callback.
			scene.SetDisableRaycasters();
			App.proxy.garden.GetProductsFromObject(vo.id).Done(o => {
				// Alertは後から表示するとまずい
				if(o.num > 0) {
					App.layer.modal.ShowNoticeMessage(o.product_name + "×" + o.num + " 入手");
				}

				scene.SetEnableRaycasters();
				// Replaces the object's VO with the one returned by the server and refreshes its
				// name plate and balloon.
				obj.UpgradeGardenObject(o.garden_object);
				// For bronze products the player's currency is replaced by the totals in the
				// response.
				if(vo.product_type == GardenProductType.Bronze) {
					App.core.player.currency = o.currency;
				}
			}).Catch(scene.ShowErrorMsg);
		}

		/// <summary>
		/// Set as the menu's onHide, so closing the menu lets the next long press open a new one
		/// and stops overlaps from toggling the decide button.
		/// </summary>
		private void ClearCallbacks()
		{
			_menu = null;
			_onEnter = null;
			_onExit = null;
		}

		//配置モードに入る
		public void ShowPlaceMenu(bool initFlg = false)
		{
			// The null check keeps repeated long presses from opening a second menu for the same
			// item.
			if (_menu == null)
			{
				_menu = scene.ShowPlaceMenu(_gardenItem, initFlg);

				//EditModeの時のみコリジョンのRendererをオンにする
				var renderer = _gardenItem.collision.GetComponent<MeshRenderer>();
				// The collision mesh is drawn only for non-unit items.
				if (_gardenItem.actionType == GardenActionType.Unit)
				{
					renderer.enabled = false;
				}
				else
				{
					renderer.enabled = true;
				}

				if (_menu != null)
				{
					_onEnter = _menu.DisableDecideButton;
					_onExit = _menu.EnableDecideButton;
					_menu.onHide = ClearCallbacks;
				}
				else
				{
					Debug.LogError("GardenMove.OnPointerClick, _menu == null");
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			pressed = true;
			endDragged = false;
			nextTime = Time.realtimeSinceStartup + intervalAction;

			// Listeners run even when the item is locked.
			onPointerDown.Invoke();

			if (lockFlg)
				return;

			var p = _gardenCamera.WorldToScreenPoint(_gardenItem.transform.position);
			offsetPos = p - Input.mousePosition;
		}

		public void OnPointerUp(PointerEventData e)
		{
			pressed = false;
		}

		void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
		{
			// Set before the lock check so the long-press listener sees the drag and cancels
			// itself.
			dragged = true;
			endDragged = false;

			if (lockFlg)
				return;

			if (scene)
				scene.source.Play(14);

			if (_gardenItem.editMovable)
			{
				SetPos();

				// Other items are locked only when no place menu is open; OnEndDrag unlocks them
				// on the same no-menu path.
				if (_menu == null && scene != null)
					scene.LockGardenItems(_gardenItem.vo.item_type, _gardenItem.vo.id);

				if (_gardenItem.actionType == GardenActionType.Unit)
				{
					var walker = _gardenItem.GetComponent<GardenWalker>();
					walker.StartDrag();
				}
			}
			else
			{
				// Outside edit mode only units can be dragged: the unit leaves what it occupies,
				// its balloon is hidden, and its position is saved for a rollback.
				if (_gardenItem.actionType == GardenActionType.Unit)
				{
					scene.LockGardenItems(_gardenItem.vo.item_type, _gardenItem.vo.id);

					ClearOccupied();

					var unit = _gardenItem as GardenUnit;

					unit.balloon.HideImmediate();

					var walker = unit.GetComponent<GardenWalker>();
					walker.StartDrag();




					startDragPos = _gardenItem.transform.localPosition;

					SetPos();
				}
			}

		}


		/// <summary>
		/// Follows the same rule as OnBeginDrag: edit-movable items and, outside edit mode, units
		/// follow the pointer.
		/// </summary>
		void IDragHandler.OnDrag(PointerEventData eventData)
		{
			if (lockFlg)
				return;

			if (_gardenItem.editMovable)
			{
				SetPos();
			}
			else
			{
				if (_gardenItem.actionType == GardenActionType.Unit)
				{
					SetPos();
				}
			}
		}

		/// <summary>
		/// Three outcomes: with the place menu open a conflicting item goes back and stays
		/// selected; without the menu a conflict sends it back and plays a sound while a clean drop
		/// becomes its new start position; a dragged unit outside edit mode is restored or handed
		/// back to its walker.
		/// </summary>
		void IEndDragHandler.OnEndDrag(PointerEventData eventData)
		{
			dragged = false;
			endDragged = true;

			if (lockFlg)
				return;

			if (_gardenItem.editMovable)
			{
				//配置モード
				if (_menu != null)
				{
					//配置メニューが出ている間
					if (conflict)
					{
						_gardenItem.GoBackPos();
						conflict = false;

						if (_gardenItem.actionType == GardenActionType.Unit)
						{
							var gardenUnit = _gardenItem as GardenUnit;
							var walker = gardenUnit.GetComponent<GardenWalker>();
							walker.chip.Play(UnitMotion.worry_l_03, 1, true);
							// Replaces the end-of-motion callback so the unit returns to its
							// waiting motion once the worried motion ends.
							walker.chip.FunctionPlayEnd = (r, o) =>
							{
								walker.chip.Play(UnitMotion.wait_l, 0, true);
								return true;
							};
						}

						_gardenItem.SetNormalShader();
					}
				}
				else
				{
					if (scene != null)
						scene.UnlockAllGardenItems();

					if (conflict)
					{
						//移動失敗 元の場所に戻る
						_gardenItem.GoBackPos();

						if (scene)
							scene.source.Play(6);

						if (_gardenItem.actionType == GardenActionType.Unit)
						{
							var gardenUnit = _gardenItem as GardenUnit;
							var walker = gardenUnit.GetComponent<GardenWalker>();
							walker.chip.Play(UnitMotion.worry_l_03, 1, true);
							walker.chip.FunctionPlayEnd = (r, o) =>
							{
								walker.chip.Play(UnitMotion.wait_l, 0, true);
								return true;
							};
						}

						conflict = false;
						_gardenItem.SetNormalShader();
					}
					else
					{
						// Recording the drop as the start position means a later GoBackPos returns
						// here.
						var pos = _gardenItem.transform.localPosition;
						_gardenItem.updateLater = true;
						_gardenItem.SetStartPos(pos);

						if (scene != null)
						{
							_gardenItem.DecideMotion();
							scene.UpdateCount();
						}
					}
				}
			}
			else
			{
				// 配置モードでない
				if (_gardenItem.actionType == GardenActionType.Unit)
				{
					scene.UnlockAllGardenItems();

					var unit = _gardenItem as GardenUnit;
					var walker = unit.GetComponent<GardenWalker>();

					// Both the transform and the NavMeshAgent are reset, the agent through Warp,
					// so the agent does not keep its dragged position.
					if (conflict)
					{
						//移動失敗 元の場所に戻る
						_gardenItem.transform.localPosition = startDragPos;
						unit.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(startDragPos);

						if (scene)
							scene.source.Play(6);

						unit.balloon.SetBalloon(null);
						unit.balloon.SetEmotion(scene.gardenAssets.FindEmotion("question_01"));
						unit.balloon.Show();
						walker.chip.Play(UnitMotion.worry_l_03, 1, true);
						// Once the worried motion ends, the walker resumes automatic movement.
						walker.chip.FunctionPlayEnd = (r, o) =>
						{
							walker.AutoStart(1);
							return true;
						};

						conflict = false;
					}
					else
					{
						walker.EndDrag();

						if (scene)
							scene.source.Play(15);
					}
				}

			}

		}

		/// <summary>
		/// Casts a ray from the pointer plus offsetPos, up to 100 units, against the room layer
		/// only. The hit is flattened to y = 0 and passed to GardenRoom.CorrectPos before it is
		/// applied; if nothing is hit, the item stays where it is.
		/// </summary>
		private void SetPos()
		{
			if (_gardenCamera == null)
				return;

			if (_gardenItem == null)
				return;

			RaycastHit hit;

			var ray = _gardenCamera.ScreenPointToRay(Input.mousePosition + offsetPos);

			if (Physics.Raycast(ray, out hit, 100, layerMask))
			{
				var p = hit.point;

				p.y = 0;

				GardenRoom.CorrectPos(_gardenItem, ref p);

				_gardenItem.transform.position = p;
			}
		}

		/// <summary>
		/// The parameter shadows the lockFlg field; only the collider's isTrigger changes, and the
		/// field is left as it is.
		/// </summary>
		public void SetTrigger(bool lockFlg)
		{
			Debug.Log("GardenMove.SetTrigger:" + _gardenItem.vo.name);

			var col = GetComponent<Collider>();

			if (col != null)
			{
				col.isTrigger = lockFlg;
			}
			else
			{
				Debug.LogError("GardenCollision.SetTrigger, collider == null");
			}
		}

		/// <summary>
		/// Enter and Stay both judge the overlap, so the conflict is reasserted every physics step.
		/// That restores it after an Exit from one collider while another still overlaps.
		/// </summary>
		private void OnTriggerEnter(Collider pair)
		{

			if (lockFlg)
				return;

			JudgeConflict(_gardenItem, pair);
		}

		private void OnTriggerExit(Collider pair)
		{
			if (lockFlg)
				return;

			Avoid();
		}

		private void OnTriggerStay(Collider pair)
		{
			if (lockFlg)
				return;

			JudgeConflict(_gardenItem, pair);
		}

		/// <summary>
		/// The collider's parent must exist. A collider whose parent has no GardenItem always
		/// conflicts; between two items, overlap is allowed when either of them is a floor type.
		/// </summary>
		private void JudgeConflict(GardenItem gardenItem, Collider pair)
		{
			var g = pair.transform.parent.GetComponent<GardenItem>();

			// 床は置いててよし
			if (g == null)
			{
				Conflict();
			}
			else
			{
				if (gardenItem.IsFloorType())
				{

				}
				else if (g.IsFloorType())
				{

				}
				else
				{
					Conflict();
				}
			}
		}

		/// <summary>
		/// While dragging, this marks the conflict and tints the item. With a place menu open it
		/// also disables the decide button and tints an item that is not being dragged, such as one
		/// just placed on top of another.
		/// </summary>
		private void Conflict()
		{
			if (dragged)
			{
				// 衝突している場合
				conflict = true;
				_gardenItem.SetConflictShader();
			}

			if (_onEnter != null)
			{
				_onEnter();

				if (!dragged)
					_gardenItem.SetConflictShader();
			}
		}

		/// <summary>
		/// Mirrors Conflict: it clears the flag and restores the target shader, and with a menu
		/// open it re-enables the decide button.
		/// </summary>
		private void Avoid()
		{
			if (dragged)
			{
				// 衝突していた場合
				conflict = false;
				_gardenItem.SetTargetShader();
			}

			if (_onExit != null)
			{
				_onExit();

				if (!dragged)
					_gardenItem.SetTargetShader();
			}
		}
	}
}
