/*
 * Represents a placed garden object that can be flipped, sat on and, when it is a generator,
 * carries a product balloon. Init reads position and facing from the object VO, sets sprite
 * sorting and collision visibility for each action type, and outside Visit mode sets the name
 * plate and attaches a balloon to generator objects. Two children, Forward and Reverse, hold the
 * two facings, and flipFlg decides which one is active. Two-seat objects track each seat through
 * Occupied and Leave.
 */
using System.Linq;
using UnityEngine;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Garden
{
	public class GardenObject : GardenItem
	{
		private Transform forwardTrans;
		private Transform reverseTrans;

		public GardenGeneratorBalloon balloon { get; private set; }

		/// <summary>
		/// Dereferences balloon, which exists only for generator objects initialised outside Visit
		/// mode.
		/// </summary>
		public bool canGetProducts { get { return balloon.canGetProducts; } }

		/// <summary>
		/// Seat flags used only by two-seat objects.
		/// </summary>
		private bool firstSeat;
		private bool secondSeat;

		/// <summary>
		/// A two-seat object counts as occupied only when the base occupant count exceeds 1; other
		/// types use the base rule.
		/// </summary>
		public override bool occupied
		{
			get
			{
				if (actionType == GardenActionType.TwoSeat)
				{
					return occupiedNum > 1;
				}
				else
				{
					return base.occupied;
				}
			}
		}

		protected override void Awake()
		{
			// Both children are looked up by name; SetNamePlate, UpdateFlipFlg and
			// PlaceStartMotion dereference them.
			forwardTrans = transform.Find("Forward");
			reverseTrans = transform.Find("Reverse");

		}

		public override void Dispose()
		{
			balloon = null;
			forwardTrans = null;
			reverseTrans = null;

			base.Dispose();
		}

		public override void Init(GardenScene scene, GardenItemVO baseVo, GardenCamera gardenCamera)
		{
			base.Init(scene, baseVo, gardenCamera);

			var gardenObjectVO = baseVo as GardenObjectVO;

			// flipFlg starts false, so the collision and handle transforms are mirrored here only
			// when the VO is flipped.
			SetFlipFlg(gardenObjectVO.flip);

			// The VO's y becomes the world z coordinate on the y = 0 floor plane.
			SetStartPos(new Vector3(gardenObjectVO.x, 0, gardenObjectVO.y));

			var rs = GetComponentsInChildren<SpriteRenderer>(true);

			switch (actionType)
			{
				case GardenActionType.Wall:
				case GardenActionType.EntireWall:
					rs.Each(sr => sr.sortingOrder = (int)GardenOrderType.WallSprite);
					defaultSortingOrder = (int)GardenOrderType.WallSprite;
					break;

				case GardenActionType.Floor:
				case GardenActionType.Bed:
					// Floor and bed sprites move to the GardenFloor sorting layer but keep their
					// own order, so defaultSortingOrder ends as the last renderer's order; the
					// disabled NavMeshObstacle lets units walk across them.
					rs.Each(sr =>
					{
						sr.sortingLayerName = "GardenFloor";
						defaultSortingOrder = sr.sortingOrder;
					});
					collision.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
					collision.GetComponent<MeshRenderer>().enabled = false;

					break;

				case GardenActionType.LowSeat:
					rs.Each(sr =>
					{
						sr.sortingOrder = (int)GardenOrderType.Sprite;

						// Low-seat sprites are pushed 0.2 forward or back on local z, depending on
						// whether their grandparent is Forward.
						if (sr.transform.parent.parent.name == "Forward")
							sr.transform.localPosition = new Vector3(0, 0, 0.2f);
						else
							sr.transform.localPosition = new Vector3(0, 0, -0.2f);
					});

					collision.GetComponent<MeshRenderer>().enabled = false;

					defaultSortingOrder = (int)GardenOrderType.Sprite;
					break;

				case GardenActionType.HighSeat:
				case GardenActionType.TwoSeat:
					rs.Each(sr => sr.sortingOrder = (int)GardenOrderType.Sprite);
					collision.GetComponent<MeshRenderer>().enabled = false;
					defaultSortingOrder = (int)GardenOrderType.Sprite;
					break;

				case GardenActionType.Normal:
					rs.Each(sr => sr.sortingOrder = (int)GardenOrderType.Sprite);
					defaultSortingOrder = (int)GardenOrderType.Sprite;
					break;
			}

			// In Visit mode neither the name plate nor the balloon is set up, so balloon stays
			// null.
			if (scene.gardenMode == GardenMode.Visit)
				return;

			ShowGardenObjectType(gardenObjectVO);

			if (gardenObjectVO.garden_object_type == GardenObjectType.Generatable)
			{
				// Parented with worldPositionStays false, so the balloon keeps its own local
				// layout relative to the object.
				balloon = scene.gardenAssets.GetGeneratorBallon();
				balloon.transform.SetParent(transform, false);
				balloon.Init(gardenObjectVO);
			}
		}

		public void ShowGardenObjectType(GardenObjectVO vo)
		{
			switch (vo.garden_object_type)
			{
				case GardenObjectType.Upgradable:
					// The level label is shown only for levels above 0.
					SetNamePlate(vo.level > 0 ? "Level " + vo.level : null);
					break;

				case GardenObjectType.Generatable:
					switch (vo.product_type)
					{
						case GardenProductType.AP:
							SetNamePlate("Product AP");
							break;

						case GardenProductType.RP:
							SetNamePlate("Product RP");
							break;

						case GardenProductType.Item:
							SetNamePlate("Product Item");
							break;

						default:
							SetNamePlate();
							break;
					}
					break;

				case GardenObjectType.StatusUp:
					SetNamePlate("StatusUp");
					break;

				default:
					SetNamePlate();
					break;
			}
		}

		public void ShowBalloon()
		{
			if (vo != null && balloon != null)
				balloon.Show();
		}

		public void HideBalloon()
		{
			if (vo != null && balloon != null)
				balloon.Hide();
		}

		public void UpgradeGardenObject(GardenObjectVO objVO)
		{
			if (scene.gardenMode == GardenMode.Visit)
				return;
			this.vo = objVO;
			ShowGardenObjectType(objVO);
			if (objVO.garden_object_type == GardenObjectType.Generatable)
			{
				balloon.UpdateGardenObjectVO(objVO);
				balloon.Show();
			}
		}

		/// <summary>
		/// Both facings receive the same text, so flipping needs no name-plate update.
		/// </summary>
		private void SetNamePlate(string str = null)
		{
			var namePlateFT = forwardTrans.Find("NamePlate");
			var namePlateRT = reverseTrans.Find("NamePlate");

			if (string.IsNullOrEmpty(str))
			{
				namePlateFT.gameObject.SetActive(false);
				namePlateRT.gameObject.SetActive(false);
			}
			else
			{
				namePlateFT.gameObject.SetActive(true);
				namePlateRT.gameObject.SetActive(true);
				namePlateFT.GetComponent<TextMesh>().text = str;
				namePlateRT.GetComponent<TextMesh>().text = str;
			}

			//管理画面用に配置は消しておく
			namePlateFT.gameObject.SetActive(false);
			namePlateRT.gameObject.SetActive(false);
		}

		public bool flipFlg { get; private set; }

		public override void Flip()
		{
			SetFlipFlg(!flipFlg);
		}

		/// <summary>
		/// Mirrors the transforms only when the value changes, so setting the same value twice does
		/// not mirror them back; the active facing is refreshed every time.
		/// </summary>
		public void SetFlipFlg(bool flipFlg)
		{
			if (this.flipFlg != flipFlg)
			{
				FlipTransform(collision.transform);
				FlipTransform(moveHandler.transform);
			}

			this.flipFlg = flipFlg;

			UpdateFlipFlg();
		}

		private void UpdateFlipFlg()
		{
			forwardTrans.gameObject.SetActive(!flipFlg);
			reverseTrans.gameObject.SetActive(flipFlg);
		}

		/// <summary>
		/// The base method runs in every case. A two-seat object fills the first free seat and
		/// returns None when both are taken. Example: with only the first seat taken it returns
		/// Second; after Leave(First) with the second still held, it returns First again.
		/// </summary>
		public override OccupiedState Occupied()
		{
			base.Occupied();

			if (actionType == GardenActionType.TwoSeat)
			{
				if (!firstSeat && !secondSeat)
				{
					firstSeat = true;
					return OccupiedState.First;
				}
				else if (firstSeat && !secondSeat)
				{
					secondSeat = true;
					return OccupiedState.Second;
				}
				else if (!firstSeat && secondSeat)
				{
					firstSeat = true;
					return OccupiedState.First;
				}
				else
				{
					return OccupiedState.None;
				}
			}
			else
			{
				return OccupiedState.First;
			}
		}

		/// <summary>
		/// For two-seat objects, a None state clears both seats, as ClearOccupied in GardenMove
		/// does.
		/// </summary>
		public override void Leave(OccupiedState curState = OccupiedState.None)
		{
			if (actionType == GardenActionType.TwoSeat)
			{
				if (curState == OccupiedState.First)
				{
					firstSeat = false;
				}
				else if (curState == OccupiedState.Second)
				{
					secondSeat = false;
				}
				else
				{
					firstSeat = false;
					secondSeat = false;
				}
			}

			base.Leave(curState);
		}

		/// <summary>
		/// Swaps the x and z scale and maps the position (x, z) to (-z, -x), so applying it twice
		/// restores the original. Example: (1, 0, 2) becomes (-2, 0, -1) and then (1, 0, 2) again.
		/// </summary>
		public void FlipTransform(Transform trans)
		{
			var scale = trans.localScale;
			var tmp = scale.x;
			scale.x = scale.z;
			scale.z = tmp;
			trans.localScale = scale;

			var position = trans.localPosition;
			tmp = -position.x;
			position.x = -position.z;
			position.z = tmp;
			trans.localPosition = position;
		}

		public override void PlaceStartMotion()
		{
			editMovable = true;

			// The punch is applied to the facing that is currently visible.
			var obj = flipFlg ? reverseTrans : forwardTrans;

			iTween.PunchScale(obj.gameObject, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 1f));
		}

		public override void GoEditView()
		{
			base.GoEditView();

			switch (actionType)
			{
				// Low seats block navigation only in edit view; GoTopView turns the obstacle off
				// again.
				case GardenActionType.LowSeat:
					collision.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = true;
					break;
			}

			ShowBalloon();
		}

		public override void GoTopView()
		{
			base.GoTopView();

			switch (actionType)
			{
				case GardenActionType.LowSeat:
					collision.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
					break;
			}

			ShowBalloon();
		}

		public override void GoVisitView()
		{
			base.GoVisitView();
			SetNamePlate();
			HideBalloon();
		}

		public void PlayTapSe()
		{
			scene.source.Play(14);
		}
	}
}
