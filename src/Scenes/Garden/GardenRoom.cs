/*
 * Holds the floor, wall and item-placement rules for a garden room in Unity. The room and wall
 * dimensions live in static fields shared by every instance. SetRoomSize loads them from the
 * roomSizeDef table, and every static placement helper reads them, so it has to run before
 * positions are checked for any room other than the 1x1 defaults. Instance methods retexture the
 * floor and wall renderers and show or hide the floor cloths for each view. SearchEmptyArea tries
 * candidate positions in order and returns the first one with no Garden-layer collider. CorrectPos
 * moves a dragged position onto the allowed edge or wall, then snaps it to the movingPitch grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.Garden {
  public class GardenRoom : MonoBehaviour {
    public class RoomSize
    {
        public float roomX;
        public float roomZ;
        public float wallX;
        public float wallZ;
        public float minScale;
        public float maxScale;
        public float initScale;
    }
    public enum RoomType {
      Room1x1,
      Room1x2,
      Room2x1,
      Room2x2,
    }

    /// <summary>
    /// roomX/roomZ are the floor half-extents used for clamping, and wallX/wallZ are the distances
    /// of the left and back walls from the centre. SetRoomSize copies only these four values.
    /// </summary>
    public static readonly Dictionary<RoomType, RoomSize> roomSizeDef = new Dictionary<RoomType, RoomSize>() {
      { RoomType.Room1x1, new RoomSize(){roomX = 5.00f, roomZ = 5.0f,wallX = 5.44f, wallZ = 5.44f, minScale = 1.00f, maxScale = 1.50f, initScale = 1.13f} },
      { RoomType.Room1x2, new RoomSize(){roomX = 5.00f, roomZ = 10.5f,wallX = 5.44f, wallZ = 10.88f, minScale = 0.75f, maxScale = 1.50f, initScale = 1.0f} },
      { RoomType.Room2x1, new RoomSize(){roomX = 10.5f, roomZ = 5.0f,wallX = 10.88f, wallZ=5.44f, minScale = 0.75f, maxScale = 1.50f, initScale = 1.0f} },
      { RoomType.Room2x2, new RoomSize(){roomX = 10.5f, roomZ = 10.5f,wallX = 10.88f, wallZ = 10.88f,minScale = 0.60f, maxScale = 1.50f, initScale = 1.0f} }
    };

    /// <summary>
    /// Throws KeyNotFoundException for a type missing from roomSizeDef. Because the targets are
    /// static, the new size applies to every GardenRoom at once.
    /// </summary>
    public static void SetRoomSize(RoomType roomType) {
      RoomSize roomSize = roomSizeDef[roomType];
      roomX = roomSize.roomX;
      roomZ = roomSize.roomZ;
      wallX = roomSize.wallX;
      wallZ = roomSize.wallZ;
    }
    public RoomType roomType;

    #region floor and walls
    /// <summary>
    /// These defaults match Room1x1, so the helpers work before SetRoomSize is called.
    /// </summary>
    static float roomX = 5;
    static float roomZ = 5;
    static float wallX = 5.44f;
    static float wallZ = 5.44f;

    [SerializeField] MeshRenderer[] floorCloths;
    [SerializeField] MeshRenderer[] floors;
    [SerializeField] MeshRenderer[] wallsRight;
    [SerializeField] MeshRenderer[] wallsLeft;
    [SerializeField] MeshRenderer[] transparentWalls;

    /// <summary>
    /// A repeat above 1 tiles the texture that many times on both axes; 1, 0 or a negative value
    /// leaves a single tile. Reading Renderer.material gives each renderer its own material
    /// instance. The callback runs synchronously after every floor is set.
    /// </summary>
    public void SetFloor(Sprite sprite, int repeat, Action callback = null) {
      Vector2 scale = new Vector2(repeat, repeat);
      foreach (var f in floors) {
        f.material.mainTexture = sprite.texture;
        f.material.mainTextureScale = repeat > 1 ? scale : Vector2.one;
      }
      if (callback != null) {
        callback();
      }
    }

    /// <summary>
    /// Passing true for transparency hides the transparentWalls objects, and passing false shows
    /// them. Both wall sides get the same texture.
    /// </summary>
    public void SetWall(Texture2D tex, bool transparency, Action callback = null) {
      foreach (var w in wallsRight) {
        w.material.mainTexture = tex;
      }
      foreach (var w in wallsLeft) {
        w.material.mainTexture = tex;
      }

      foreach (var w in transparentWalls) {
        w.gameObject.SetActive(!transparency);
      }
      if (callback != null) {
        callback();
      }
    }

    /// <summary>
    /// The top and visit views hide the floor cloths; only the edit view shows them.
    /// </summary>
    public void GoTopView() {
      foreach (var item in floorCloths) {
        item.gameObject.SetActive(false);
      }
    }

    public void GoEditView() {
      foreach (var item in floorCloths) {
        item.gameObject.SetActive(true);
      }
    }

    public void GoVisitView() {
      foreach (var item in floorCloths) {
        item.gameObject.SetActive(false);
      }
    }

    #endregion

    #region place gardenItem in room

    /// <summary>
    /// step is four pitches (4 × 0.2266666 = 0.9066664), so FindPos candidates fall on the grid
    /// that GridPos snaps to; wallX 5.44 is 24 pitches. sizeOfIsland sets how many spiral rings
    /// FindPos walks, and the search candidates use -gridOffset as their Y.
    /// </summary>
    const float movingPitch = 0.2266666f;
    const float step = 0.9066664f;
    const int sizeOfIsland = 6;
    const float gridOffset = 1f;

    /// <summary>
    /// Values exactly on the boundary count as inside because the comparison is strict.
    /// </summary>
    public static bool IsOutsideOfRoom(Vector3 pos) {
      return Mathf.Abs(pos.x) > roomX || Mathf.Abs(pos.z) > roomZ;
    }

    /// <summary>
    /// Clamps each axis on its own to ±roomX or ±roomZ, in place. For example, (7, 0, -6) in a 1x1
    /// room becomes (5, 0, -5).
    /// </summary>
    public static void RoundGoalArea(ref Vector3 goal) {
      if (goal.x >= roomX) {
        goal.x = roomX;
      } else if (goal.x <= -roomX) {
        goal.x = -roomX;
      }

      if (goal.z >= roomZ) {
        goal.z = roomZ;
      } else if (goal.z <= -roomZ) {
        goal.z = -roomZ;
      }
    }

    /// <summary>
    /// box comes in as a full size. Halving X and Z gives the half-extents that Physics.CheckBox
    /// expects, and Y is fixed at a half-height of 2. Candidates are tried in generator order, and
    /// the first with no Garden-layer collider wins, with its Y reset to 0. Floor items skip the
    /// check and always get the origin. Returns false with Vector3.zero when every candidate is
    /// occupied.
    /// </summary>
    public static bool SearchEmptyArea(Vector3 box, Core.VO.GardenActionType action_type, out Vector3 result) {
      int gardenItemLayer = 1 << LayerMask.NameToLayer("Garden");
      box.x /= 2;
      box.y = 2;
      box.z /= 2;

      // Left-wall candidates are tested with X and Z swapped, because the footprint there runs
      // along Z.
      Vector3 naraBox;
      naraBox.x = box.z;
      naraBox.y = box.y;
      naraBox.z = box.x;

      switch (action_type) {
        case Core.VO.GardenActionType.Floor:
          {
            result = Vector3.zero;
            return true;
          }
        case Core.VO.GardenActionType.Wall:
          {
            foreach (var p in FindWallPos()) {
              Debug.Log("p:" + p.ToStr());
              // Any candidate within 0.01 of -wallX lies on the left wall.
              var _box = p.x <= -wallX + 0.01f ? naraBox : box;
              if (Physics.CheckBox(p, _box, Quaternion.identity, gardenItemLayer, QueryTriggerInteraction.Ignore)) {
                continue;
              }
              result = p;
              result.y = 0;
              return true;
            }
            break;
          }
        case Core.VO.GardenActionType.EntireWall:
          {
            foreach (var p in FindEntireWallPos()) {
              Debug.Log("p:" + p.ToStr());
              var _box = p.x <= -wallX + 0.01f ? naraBox : box;
              if (Physics.CheckBox(p, _box, Quaternion.identity, gardenItemLayer, QueryTriggerInteraction.Ignore)) {
                continue;
              }
              result = p;
              result.y = 0;
              return true;
            }
            break;
          }
        default:
          {
            foreach (var p in FindPos()) {
              if (Physics.CheckBox(p, box, Quaternion.identity, gardenItemLayer, QueryTriggerInteraction.Ignore)) {
                continue;
              }
              result = p;
              result.y = 0;
              return true;
            }
            break;
          }
      }

      result = Vector3.zero;
      return false;
    }

    /// <summary>
    /// Yields the back-wall centre first and the left-wall centre second, so the back wall is
    /// preferred.
    /// </summary>
    static IEnumerable<Vector3> FindEntireWallPos() {
      yield return  new Vector3(0, -1, wallZ);
      yield return  new Vector3(-wallX, -1, 0);
    }

    /// <summary>
    /// Walks a square spiral outward from the origin in step units. The first ring visits (0,0),
    /// (1,0), (1,1), (0,1), (-1,1), (-1,0), and the next ring starts at (-1,-1). After six rings
    /// the indices reach ±6, which is 6 × 0.9066664 = 5.44 from the centre.
    /// </summary>
    static IEnumerable<Vector3> FindPos() {
      int x = 0,
          z = 0;
      var up = 0;
      var left = 0;
      var right = 0;
      var down = 0;
      for (int t = 0; t < sizeOfIsland; ++t) {
        up += 1;
        while (x < up) {
           yield return new Vector3(x * step, -gridOffset, z * step);
          x += 1;
        }
        right += 1;
        while (z < right) {
           yield return new Vector3(x * step, -gridOffset, z * step);
          z += 1;
        }
        down -= 1;
        while (x > down) {
           yield return new Vector3(x * step, -gridOffset, z * step);
          x -= 1;
        }
        left -= 1;
        while (z > left) {
           yield return new Vector3(x * step, -gridOffset, z * step);
          z -= 1;
        }
      }
    }

    /// <summary>
    /// Back-wall candidates come first. X is swept in whole units in back-and-forth passes that
    /// widen by one each time, revisiting earlier spots: 0, then 1, 0, then -1, 0, 1, then 2, 1, 0,
    /// -1, and so on. Passes run while t &lt; wallX, which gives six passes for 5.44. The left wall
    /// at x = -wallX then gets the same sweep along Z, starting from 0.
    /// </summary>
    static IEnumerable<Vector3> FindWallPos() {
      float x = 0,
            z = wallZ;

      int up = 0;
      int left = 0;
      int right = 0;
      int down = 0;

      for (int t = 0; t < wallX; ++t) {
        up += 1;
        while (x < up) {
          yield return new Vector3(x,  -gridOffset, z);
          x += 1;
        }

        down -= 1;
        while (x > down) {
          yield return new Vector3(x, -gridOffset, z);
          x -= 1;
        }
      }

      x = -wallX;
      z = 0;

      for (int t = 0; t < wallZ; ++t) {
        right += 1;
        while (z < right) {
          yield return new Vector3(x, -gridOffset, z);
          z += 1;
        }

        left -= 1;
        while (z > left) {
          yield return new Vector3(x, -gridOffset, z);
          z -= 1;
        }
      }
    }

    /// <summary>
    /// The position is placed first and snapped to the grid last, so wall positions taken from
    /// wallX/wallZ are snapped too. 5.44 is 24 pitches, so it stays almost unchanged at 5.4399984.
    /// </summary>
    public static void CorrectPos(GardenItem gardenItem, ref Vector3 v) {
      switch (gardenItem.actionType) {
        case Core.VO.GardenActionType.EntireWall:
        FollowEdgeOfFloorCenter(gardenItem, ref v);
        break;
        case Core.VO.GardenActionType.Wall:
        FollowEdgeOfFloor(gardenItem, ref v);
        break;
        default:
        FollowEdge(ref v);
        break;
      }
      GridPos(ref v);
    }

    /// <summary>
    /// Applies the same clamp as RoundGoalArea; a value exactly on the bound is set to it.
    /// </summary>
    static void FollowEdge(ref Vector3 v) {
      if (v.x <= -roomX) {
        v.x = -roomX;
      } else if (roomX <= v.x) {
        v.x = roomX;
      }
      if (v.z <= -roomZ) {
        v.z = -roomZ;
      } else if (roomZ <= v.z) {
        v.z = roomZ;
      }
    }

    /// <summary>
    /// Snaps to one of two fixed wall centres by quadrant, comparing |x| against |z| in the mixed
    /// quadrants. Only the left wall sets the flip flag. The back wall is at z = wallZ and the left
    /// wall at x = -wallX.
    /// </summary>
    static void FollowEdgeOfFloorCenter(GardenItem gardenItem, ref Vector3 v) {
      bool isFlip = false;
      if (0.0f <= v.x && 0 <= v.z) {
        v.x = 0;
        v.z = wallZ;
        isFlip = false;
      } else if (v.x < 0.0f && 0 <= v.z) {
        // In the upper-left quadrant the larger magnitude decides the wall, and ties go to the
        // left wall. For example, (-2, 0, 3) goes to the back wall and (-3, 0, 3) goes to the left
        // wall.
        if (Math.Abs(v.x) >= v.z) {
          v.x = -wallX;
          v.z = 0.0f;
          isFlip = true;
        } else {
          v.x = 0.0f;
          v.z = wallZ;
          isFlip = false;
        }
      } else if (v.x < 0.0f && v.z < 0) {
        v.x = -wallX;
        v.z = 0.0f;
        isFlip = true;
      } else if (0.0f <= v.x && v.z < 0) {
        if (v.x >= Math.Abs(v.z)) {
          v.x = 0.0f;
          v.z = wallZ;
          isFlip = false;
        } else {
          v.x = -wallX;
          v.z = 0f;
          isFlip = true;
        }
      }
      // Only GardenObject items receive the flip flag; other GardenItem types are moved without
      // it.
      var garden = gardenItem as GardenObject;
      if (garden != null) {
        garden.SetFlipFlg(isFlip);
      }
    }

    /// <summary>
    /// Picks the wall the same way as FollowEdgeOfFloorCenter, but moves only the coordinate across
    /// the chosen wall and keeps the position along it. In a 1x1 room, (-3, 0, 2) becomes (-5.44,
    /// 0, 2) with flip set.
    /// </summary>
    static void FollowEdgeOfFloor(GardenItem gardenItem, ref Vector3 v) {
      bool isFlip = false;
      // The back-wall Z comes from wallZ and the left-wall X from wallX in every quadrant.
      if (0.0f <= v.x && 0 <= v.z) {
        v.z = wallZ;
        isFlip = false;
      } else if (v.x < 0.0f && 0 <= v.z) {
        if (Math.Abs(v.x) >= v.z) {
          v.x = -wallX;
          isFlip = true;
        } else {
          v.z = wallZ;
          isFlip = false;
        }
      } else if (v.x < 0.0f && v.z < 0) {
        v.x = -wallX;
        isFlip = true;
      } else if (0.0f <= v.x && v.z < 0) {
        if (v.x >= Math.Abs(v.z)) {
          v.z = wallZ;
          isFlip = false;
        } else {
          v.x = -wallX;
          isFlip = true;
        }
      }
      var garden = gardenItem as GardenObject;
      if (garden != null) {
        garden.SetFlipFlg(isFlip);
      }
    }

    /// <summary>
    /// C# % keeps the dividend's sign, so each axis is cut toward zero to a multiple of
    /// movingPitch. For example, 1.0 becomes 0.9066664 and -1.0 becomes -0.9066664.
    /// </summary>
    static void GridPos(ref Vector3 v) {
      v.x -= v.x % movingPitch;
      v.y -= v.y % movingPitch;
      v.z -= v.z % movingPitch;
    }
    #endregion
  }
}
