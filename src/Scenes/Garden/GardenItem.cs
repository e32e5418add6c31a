/*
 * Base behaviour for one placeable garden item. Init stores the scene, VO and assets, then finds
 * the child move handler and collision by name and hides the collision mesh. The view methods
 * switch which meshes and colliders are active for top, edit and visit modes. The shader methods
 * set the collision material and the sprite tint and sorting. Occupied and Leave keep a
 * non-negative count of occupants, which IsNear uses to refuse occupied seats. The placement
 * motions unlock the scene's items, return it to edit view and play a sound.
 */
using UnityEngine;
using Core;
using Core.VO;
using Shared;
using Scenes.Home;
using UniRx;

namespace Scenes.Garden
{
	/// <summary>
	/// 庭の部屋とかの1アイテム用
	/// </summary>
	public class GardenItem : BaseScript
	{
		/// <summary>
		/// 配置する時、どちらを優先して判定難しい時とかあったし
		/// </summary>
		public enum OccupiedState
		{
			None,	// いない
			First,	// 1番目
			Second,	// 2番目
		}

		/// <summary>
		/// 配置の色
		/// </summary>
		private readonly Color conflictColor = ColorExtensions.ToColor(0xff97a8ff);

		/// <summary>
		/// 編集モードでの移動
		/// </summary>
		public GardenMove moveHandler { get; protected set; }
		/// <summary>
		/// 当たり判定
		/// </summary>
		public GardenCollisoin collision { get; protected set; }
		public GardenItemVO vo { get; protected set; }

		/// <summary>
		/// 配置する時、どうしても判定が難しい時とかあったんだよね
		/// </summary>
		public bool candidate { get; private set; }

		/// <summary>
		/// 編集モードかどうか
		/// </summary>
		public bool editMovable { get; protected set; }
		public bool updateLater;

		/// <summary>
		/// 何人乗ってるよ
		/// </summary>
		public int occupiedNum { get; protected set; }

		/// <summary>
		/// Sorting order used for Floor and Bed sprites in the "GardenFloor" layer; it is not
		/// assigned in this class.
		/// </summary>
		protected int defaultSortingOrder;

		/// <summary>
		/// どんなアイテム？
		/// </summary>
		public GardenActionType actionType;

		/// <summary>
		/// Derived from the occupant count, so subclasses that override Occupied and Leave should
		/// keep occupiedNum in step.
		/// </summary>
		public virtual bool occupied
		{
			get { return occupiedNum > 0; }
		}

		public bool IsFloorType()
		{
			switch (actionType)
			{
				case GardenActionType.Floor:
					return true;
			}
			return false;
		}

		protected Vector3 startPos;
		protected GardenScene scene;
		protected GardenAssets gardenAssets;

		/// <summary>
		/// Drops the references so this item no longer holds the scene, VO or assets.
		/// </summary>
		public override void Dispose()
		{
			vo = null;
			moveHandler = null;
			collision = null;
			scene = null;
			gardenAssets = null;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="baseVo"></param>
		public virtual void Init(GardenScene scene, GardenItemVO baseVo, GardenCamera gardenCamera)
		{
			this.scene = scene;
			var assets = scene.GetComponent<GardenAssets>();
			// vo must be set before the shared Init, because IsNear and other callers read it.
			vo = baseVo;

			Init(assets, gardenCamera);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="gardenAssets"></param>
		public void Init(GardenAssets gardenAssets, GardenCamera gardenCamera)
		{
			this.gardenAssets = gardenAssets;

			// Both children are optional here. The view and shader methods, however, use
			// moveHandler and collision without checks.
			moveHandler = this.FindDeep<GardenMove>("MoveHandler");
			if (moveHandler != null)
			{
				moveHandler.SetGardenCamera(gardenCamera);
				moveHandler.SetGardenItem(this);
			}

			collision = this.FindDeep<GardenCollisoin>("Collision");
			if (collision != null)
			{
				// The collision mesh starts hidden; GoEditView shows it for most item types.
				collision.GetComponent<MeshRenderer>().enabled = false;
			}
		}

		/// <summary>
		/// スタート時の親の座標系に置ける部屋の座標
		/// </summary>
		/// <param name="pos"></param>
		public virtual void SetStartPos(Vector3 pos)
		{
			startPos = pos;
			transform.localPosition = pos;
		}

		/// <summary>
		/// はじめの位置に戻るよ
		/// </summary>
		public virtual void GoBackPos()
		{
			// CorrectPos gets startPos by ref, so it may adjust the stored start position before
			// it is applied.
			GardenRoom.CorrectPos(this, ref startPos);
			transform.localPosition = startPos;
		}

		/// <summary>
		/// 名前プレートの表示切り替え
		/// </summary>
		/// <param name="active"></param>
		protected void ShowNamePlates(bool active)
		{
			var plates = GetComponentsInChildren<TextMesh>(true);
			foreach (var plate in plates)
			{
				plate.gameObject.SetActive(active);
			}
		}

		/// <summary>
		/// 上から画面
		/// </summary>
		public virtual void GoTopView()
		{
			// Top view turns off dragging, hides both helper meshes and turns the collider on.
			editMovable = false;
			moveHandler.GetComponent<MeshRenderer>().enabled = false;
			collision.GetComponent<MeshRenderer>().enabled = false;
			collision.GetComponent<Collider>().enabled = true;
			// Leave takes one occupant off the count; the clamp in Leave keeps it at zero or
			// above.
			Leave();
		}

		/// <summary>
		/// 編集用の画面
		/// </summary>
		public virtual void GoEditView()
		{
			editMovable = true;
			// Floor, Bed and Unit keep their collision mesh hidden even in edit view; all other
			// types show it.
			switch (actionType)
			{
				case GardenActionType.Floor:
				case GardenActionType.Bed:
				case GardenActionType.Unit:
					collision.GetComponent<MeshRenderer>().enabled = false;
					break;
				default:
					collision.GetComponent<MeshRenderer>().enabled = true;
					break;
			}
			moveHandler.GetComponent<MeshRenderer>().enabled = true;
			// The collider is off while editing and is turned back on by GoTopView.
			collision.GetComponent<Collider>().enabled = false;
		}

		/// <summary>
		/// 訪問用の画面
		/// </summary>
		public virtual void GoVisitView()
		{
			GoTopView();
		}

		/// <summary>
		/// 配置可能性があるよ
		/// </summary>
		public virtual void SetCandidate()
		{
			candidate = true;
		}

		/// <summary>
		/// 配置可能性なくなったよ
		/// </summary>
		public virtual void CandidateOff()
		{
			candidate = false;
		}

		/// <summary>
		/// いまのところ特の用途なし
		/// </summary>
		public virtual void Flip() { }

		/// <summary>
		/// 誰か乗ってるよ
		/// </summary>
		public virtual OccupiedState Occupied()
		{
			// The base class counts occupants without a limit and always reports the first slot;
			// overrides may give Second.
			++occupiedNum;
			return OccupiedState.First;
		}

		/// <summary>
		/// 乗ってた人いなくなったよ
		/// </summary>
		public virtual void Leave(OccupiedState curState = OccupiedState.None)
		{
			// Clamped so extra Leave calls, such as the one in GoTopView, cannot make the count
			// negative.
			--occupiedNum;
			if (occupiedNum < 0)
			{
				occupiedNum = 0;
			}
		}

		/// <summary>
		/// 通常モードのシェーダーにするよ
		/// </summary>
		public virtual void SetNormalShader()
		{
			collision.GetComponent<MeshRenderer>().material = gardenAssets.collisionMat;
			SetSpriteRendererColor(Color.white);
		}

		/// <summary>
		/// ターゲットモードにするよ
		/// </summary>
		public virtual void SetTargetShader()
		{
			collision.GetComponent<MeshRenderer>().material = gardenAssets.collisionTargetMat;
			SetSpriteRendererColor(Color.white, GardenOrderType.Target);
		}

		/// <summary>
		/// おけないよって色にするよ
		/// </summary>
		public void SetConflictShader()
		{
			collision.GetComponent<MeshRenderer>().material = gardenAssets.collisionConflictMat;
			SetSpriteRendererColor(conflictColor, GardenOrderType.Conflict);
		}

		/// <summary>
		/// スプライトの色と表示順を変えるよ
		/// </summary>
		protected virtual void SetSpriteRendererColor(Color col, GardenOrderType orderType = GardenOrderType.None)
		{
			string orderLayerName = "Garden";
			// A non-None orderType is used as the sorting order itself in the "Garden" layer.
			// Target and Conflict use this to draw above the default orders.
			int orderValue = (int)orderType;

			// With None, the order depends on actionType. Floor and Bed move to the "GardenFloor"
			// layer with defaultSortingOrder, and any other type keeps the None value.
			if (orderType == GardenOrderType.None)
			{
				switch (actionType)
				{
					case GardenActionType.Wall:
					case GardenActionType.EntireWall:

						orderValue = (int)GardenOrderType.WallSprite;
						break;
					case GardenActionType.LowSeat:
					case GardenActionType.HighSeat:
					case GardenActionType.TwoSeat:

						orderValue = (int)GardenOrderType.Sprite;
						break;
					case GardenActionType.Normal:
					case GardenActionType.Unit:

						orderValue = (int)GardenOrderType.Sprite;
						break;
					case GardenActionType.Floor:
					case GardenActionType.Bed:

						orderValue = defaultSortingOrder;
						orderLayerName = "GardenFloor";
						break;
				}
			}

			var sprites = GetComponentsInChildren<SpriteRenderer>(true);
			foreach (var sprite in sprites)
			{
				sprite.material.color = col;
				// Balloon and Emotion sprites are tinted but keep their own layer and order.
				if (sprite.name == "Balloon" || sprite.name == "Emotion")
					continue;

				sprite.sortingLayerName = orderLayerName;
				sprite.sortingOrder = orderValue;
			}
		}

		/// <summary>
		/// 置いたことを確定するよ
		/// </summary>
		public virtual void DecideMotion()
		{
			editMovable = false;
			//ドラッグ無効化するよ

			var scene = GetComponentInParent<GardenScene>();
			// Guarded because the item may not be under a GardenScene.
			if (scene != null)
			{
				scene.UnlockAllGardenItems();
				scene.GoEditView();
				scene.source.Play(15);
			}

			// The bounce plays even when no scene was found.
			iTween.PunchPosition(gameObject, iTween.Hash("y", 0.4f, "time", 1.0f));
		}

		public virtual void PlaceStartMotion()
		{
			editMovable = true;

			iTween.PunchScale(gameObject, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 1.0f));
		}

		/// <summary>
		/// 庭の部屋とかの1アイテム削除
		/// </summary>
		public void RemoveMotion()
		{
			editMovable = false;

			var scene = GetComponentInParent<GardenScene>();
			// Unlocking and returning to edit view come before Destroy, which happens at the end
			// of the frame.
			scene.UnlockAllGardenItems();
			scene.GoEditView();

			scene.source.Play(16);
			Destroy(gameObject);
		}

		/// <summary>
		/// こいつは近くにいるんかい
		/// </summary>
		/// <param name="unit_id"></param>
		/// <param name="unitPos"></param>
		public bool IsNear(int unit_id, Vector3 unitPos)
		{
			// Only free items can be approached.
			if (occupied)
			{
				return false;
			}
			switch (actionType)
			{
				case GardenActionType.LowSeat:
				case GardenActionType.HighSeat:
				case GardenActionType.TwoSeat:
				case GardenActionType.Bed:
					var dist = Vector3.Distance(unitPos, transform.position);
					Debug.Log(string.Format("IsNear: name:{0} dist:{1:F2}", name, dist));
					// Seats and beds count as near within a world distance of 2.
					return dist < 2.0f;
				case GardenActionType.Unit:
					var dist1 = Vector3.Distance(unitPos, transform.position);
					Debug.Log(string.Format("IsNear: name:{0} dist:{1:F2}", name, dist1));
					// A Unit item never counts as near to the unit whose id matches its own vo.id.
					return unit_id != vo.id && dist1 < 2.0f;
			}
			return false;
		}
	}
}
