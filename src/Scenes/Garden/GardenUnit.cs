/*
 * Scene item for a character. Besides the shared GardenItem behaviour, it owns a speech balloon, a
 * SpriteStudio chip under the "Forward" child, and a NavMeshAgent warped along with every
 * start-position change. Init runs first and attaches the walker, talk, chair and bed components;
 * InitWalker or StartToWalk then binds the chip and starts walking. The unit also records which
 * item it occupies, so components such as GardenTalk can lock units to each other.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.AI;

namespace Scenes.Garden {
///<summary>キャラクター</summary>
public class GardenUnit : GardenItem {
    private Transform forwardTrans;

    public GardenBalloon balloon { get; private set; }
    public Script_SpriteStudio_Root chip { get; private set; }

    GardenAvatarChanger _changer;
    /// <summary>
    /// Looked up lazily and cached; with no GardenAvatarChanger on the object it stays null, which
    /// IsDefault reports as true.
    /// </summary>
    public GardenAvatarChanger changer {
        get {
            if (_changer == null) {
                _changer = GetComponent<GardenAvatarChanger>();
            }
            return _changer;
        }
    }

    GardenItem occupiedItem;

    protected override void Awake()
    {
        // PlaceStartMotion and InitWalker both depend on this child existing.
        forwardTrans = transform.Find("Forward");
    }

    public override void Dispose()
    {
        forwardTrans = null;
        balloon = null;
        chip = null;
        _changer = null;
        occupiedItem = null;
        base.Dispose();
    }

    public void Init(
        GardenScene scene, GardenUnitVO vo, GardenBalloon balloon,
        GardenCamera gardenCamera
    ) {
        Init(scene, vo, gardenCamera);
        this.balloon = balloon;
        // worldPositionStays false keeps the balloon's local offset, so it sits relative to the
        // unit.
        this.balloon.transform.SetParent(transform, false);
        this.balloon.Hide();
        actionType = GardenActionType.Unit;

        // vo.y becomes the z coordinate because the floor is the x-z plane.
        SetStartPos(new Vector3(vo.x, 0, vo.y));
        // GardenTalk looks these components up on the same object.
        gameObject.AddComponent<GardenWalker>();
        gameObject.AddComponent<GardenTalk>();
        gameObject.AddComponent<GardenChair>();
        gameObject.AddComponent<GardenBed>();

        var agent = GetComponent<NavMeshAgent>();
        agent.radius = 0.5f;
        // With avoidance off, units do not steer around one another.
        agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;

        // Flattens the collision mesh to a sixteenth of its height and shortens the move handle to
        // three quarters.
        collision.transform.localScale = new Vector3(1f, 0.0625f, 1f);
        moveHandler.transform.localScale = new Vector3(1f, 0.75f, 1f);

        defaultSortingOrder = (int)GardenOrderType.Sprite;

        ShowNamePlates(false);
    }

    public override void PlaceStartMotion()
    {
        editMovable = true;
        iTween.PunchScale(forwardTrans.gameObject, iTween.Hash("x", 0.004f, "y", 0.004f, "time", 1f));
    }

    public override void DecideMotion()
    {
        // Once placement is decided, editMovable turns off and the scene unlocks all items and
        // returns to edit view with this unit.
        editMovable = false;
        var scene = GetComponentInParent<GardenScene>();
        if (scene != null) {
            scene.UnlockAllGardenItems();
            scene.GoEditView(this);
        }
        scene.source.Play(15); // 家具設置
        iTween.PunchPosition(gameObject, iTween.Hash("y", 0.4f, "time", 1f));
    }

    public void StartToWalk(GardenCamera gardenCamera) {
        var walker = InitWalker(gardenCamera);
        walker.AutoStart(3);
    }

    public GardenWalker InitWalker(GardenCamera gardenCamera) {
        // Passing true includes inactive children in the search.
        chip = forwardTrans.GetComponentInChildren<Script_SpriteStudio_Root>(true);
        // The current position becomes the point GoBackPos returns to.
        startPos = transform.localPosition;

        var walker = GetComponent<GardenWalker>() ?? gameObject.AddComponent<GardenWalker>();
        walker.Init(gardenCamera.target, this);
        return walker;
    }

    public override void SetStartPos(Vector3 pos) {
        base.SetStartPos(pos);
        // Warp moves the NavMeshAgent itself; setting only the transform would leave the agent at
        // its old position.
        GetComponent<NavMeshAgent>().Warp(pos);
    }

	public override void GoBackPos()
    {
        base.GoBackPos();
        GetComponent<NavMeshAgent>().Warp(startPos);
    }

    public override void GoTopView()
    {
        base.GoTopView();
        GetComponent<GardenWalker>().ClearBlockCount();
    }

    public override void GoEditView()
    {
        base.GoEditView();
        GoBackPos();
        CandidateOff();
        GetComponent<GardenWalker>().Stop();
    }

    /// <summary>
    /// Same as GoEditView except the walker stops with StopWithItemMotion; calling base.GoEditView
    /// directly skips the override's plain Stop.
    /// </summary>
    public void GoEditViewWithItemMotion() {
        base.GoEditView();
        GoBackPos();
        CandidateOff();
        GetComponent<GardenWalker>().StopWithItemMotion();
    }

    public override void CandidateOff()
    {
        base.CandidateOff();
        balloon.Hide();
    }

    public override void SetCandidate()
    {
        base.SetCandidate();

        var assets = scene.GetComponent<GardenAssets>();
        // A candidate shows a surprise balloon and stops walking; CandidateOff hides the balloon
        // again.
        balloon.SetEmotion(assets.FindEmotion("surprise_01"));
        balloon.SetBalloon(assets.FindBalloon("balloon_surprise"));
        balloon.Show();

        GetComponent<GardenWalker>().Stop();

    }

    protected override void SetSpriteRendererColor(Color col, GardenOrderType orderType = GardenOrderType.None)
    {
        base.SetSpriteRendererColor(col, orderType);
        // Conflict and Target raise the Forward mesh to their own sorting orders; any other state
        // resets it to Sprite.
        switch (orderType) {
        case GardenOrderType.Conflict:
            collision.GetComponent<MeshRenderer>().sortingOrder = (int)GardenOrderType.ConflictCollision;
            gameObject.FindDeep<MeshRenderer>("Forward").sortingOrder = (int)GardenOrderType.Conflict;
            break;
        case GardenOrderType.Target:
            collision.GetComponent<MeshRenderer>().sortingOrder = (int)GardenOrderType.Collision;
            gameObject.FindDeep<MeshRenderer>("Forward").sortingOrder = (int)GardenOrderType.Target;
            break;
        default:
            collision.GetComponent<MeshRenderer>().sortingOrder = (int)GardenOrderType.Collision;
            gameObject.FindDeep<MeshRenderer>("Forward").sortingOrder = (int)GardenOrderType.Sprite;
            break;
        }
    }

    public bool IsDefault()
    {
        return (changer == null);
    }

    public void SetOccupiedItem(GardenItem gardenItem) {
        // Leave is called only when clearing to null; passing a new item swaps the reference and
        // calls Occupied on it without calling Leave on the previous one.
        if (gardenItem == null && occupiedItem != null) {
            occupiedItem.Leave(OccupiedState.None);
        }
        occupiedItem = gardenItem;
        if (occupiedItem != null) {
            occupiedItem.Occupied();
        }
    }

    public GardenItem GetOccupiedItem() {
        return occupiedItem;
    }
}

}
