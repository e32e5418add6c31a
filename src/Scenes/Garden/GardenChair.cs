/*
 * Sends a garden unit to a chair and runs its seat action there. GoToChair targets a given chair.
 * FindChair picks a random free LowSeat, HighSeat or TwoSeat, or walks randomly when there is none
 * or seating is blocked. The walk follows the same order as the bed flow. The start position
 * depends on the seat type: a high seat adds a fixed offset chosen by flip, and a two-seat bench
 * adds an offset for whichever slot Occupied returned. The occupancy state is passed back to Leave
 * when the routine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Core.VO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Shared.Modal;
using Faye;
using UI = UnityEngine.UI;

using ToList = System.Linq.Enumerable;
using Where = System.Linq.Enumerable;

namespace Scenes.Garden
{
    public class GardenChair : GardenAction
    {
        /// <summary>
        /// If the start position is outside the room, it only yields one frame. It still reaches
        /// the wait-state and Leave calls at the end, so the chair is released either way.
        /// </summary>
        public IEnumerator GoToChair(GardenWalker walker, GardenItem chair)
        {
            var scene       = GetComponentInParent<GardenScene>();
            var gardenAssets= scene.gardenAssets;

            Debug.Log("chair pos:" + chair.transform.localPosition.ToStr());
            Debug.Log(name + " GoToward Chair, name:" + chair.name);

            walker.SetSeatActionState();

            // For a TwoSeat this state decides which of the two seat offsets is used. Leave needs
            // the same value.
            var occupiedState = chair.Occupied();

            var chairPos  = GetAnimStartPos(chair, occupiedState);
            Debug.Log("charPos:" + chairPos.ToStr());

            if(GardenRoom.IsOutsideOfRoom(chairPos)){
                Debug.LogWarning("can not seat pos:" + chairPos);
                yield return null;
            }else{
                var unit        = GetComponent<GardenUnit>();
                unit.balloon.SetEmotion(gardenAssets.FindEmotion("notice_01"));
                unit.balloon.SetBalloon();
                unit.balloon.Show();

                yield return new WaitForSeconds(1f);

                unit.balloon.Hide();

                yield return walker.GoTowardGoal(chairPos);

                walker.transform.localPosition  = chairPos;
                walker.SyncLocalPos();

                // Random.Range(1, 100) returns 1 to 99, so the arrival motion plays for 81 to 99,
                // about 19% of the time.
                if(Random.Range(1, 100) > 80){
                    yield return walker.PlayAnim(GetAnimToChair());
                    yield return new WaitForSeconds(0.5f);
                }

                yield return Action(walker, chair.actionType, chair as GardenObject);
            }

            walker.SetWaitActionState();
            chair.Leave(occupiedState);
        }

        /// <summary>
        /// walkTime only feeds the random-walk fallbacks.
        /// </summary>
        public IEnumerator FindChair(GardenWalker walker, float walkTime)
        {
            var scene       = GetComponentInParent<GardenScene>();
            var gardenAssets= scene.gardenAssets;

            // Accepts only unoccupied items of the three seat types. Beds and other types are
            // excluded.
            var chairs = Where.Where(scene.FindGardenItems(), (chair)=>{
                if(chair.occupied) return false;
                switch(chair.actionType){
                    case GardenActionType.LowSeat: return true;
                    case GardenActionType.HighSeat:return true;
                    case GardenActionType.TwoSeat: return true;
                    default: return false;
                }
            }).ToList();
            var nChair = chairs.Count;

            // A walker blocked from sitting takes the random-walk branch, because its count is
            // forced to zero.
            if(walker.IsBlockToSeat()) nChair = 0;

            if(0 < nChair){
                walker.SetSeatActionState();
                // The integer upper bound is exclusive, so the index stays within the list.
                var chair    = chairs[Random.Range(0, nChair)];
                Debug.Log("chair pos:" + chair.transform.localPosition.ToStr());
                Debug.Log(name + " GoToward Chair, name:" + chair.name);

                var occupiedState = chair.Occupied();

                var chairPos  = GetAnimStartPos(chair, occupiedState);
                Debug.Log("charPos:" + chairPos.ToStr());

                // Unlike GoToChair, this path releases the chair and falls back to a random walk,
                // then ends.
                if(GardenRoom.IsOutsideOfRoom(chairPos)){
                    Debug.LogWarning("can not seat pos:" + chairPos);
                    walker.SetWaitActionState();
                    chair.Leave(occupiedState);
                    yield return walker.WalkRandom(walkTime);
                    yield break;
                }

                var unit        = GetComponent<GardenUnit>();
                unit.balloon.SetEmotion(gardenAssets.FindEmotion("notice_01"));
                unit.balloon.SetBalloon();
                unit.balloon.Show();

                yield return new WaitForSeconds(1f);

                unit.balloon.Hide();

                yield return walker.GoTowardGoal(chairPos);

                walker.transform.localPosition  = chairPos;
                walker.SyncLocalPos();

                if(Random.Range(1, 100) > 80){
                    yield return walker.PlayAnim(GetAnimToChair());
                    yield return new WaitForSeconds(0.5f);
                }

                yield return Action(walker, chair.actionType, chair as GardenObject);

                walker.SetWaitActionState();
                chair.Leave(occupiedState);
                // After the chair is released, control goes on to walker.StartBranch(1f).
                yield return walker.StartBranch(1f);
            }else{
                yield return walker.WalkRandom(walkTime);
            }
        }

        /// <summary>
        /// Offsets added to the chair's local position. The flipped variants move along x and z
        /// differently from the unflipped ones, to match the mirrored seat.
        /// </summary>
        private static readonly Vector3 highSeatOffset = new Vector3(-0.125f, 0f, -1f);
        private static readonly Vector3 highSeatOffsetFlip = new Vector3(1f, 0, 0.125f);
        private static readonly Vector3 seat1  = new Vector3(-0.75f, 0f, -1f);
        private static readonly Vector3 seat1f  = new Vector3(1f, 0f, -0.75f);
        private static readonly Vector3 seat2 = new Vector3(0.75f, 0f, -1f);
        private static readonly Vector3 seat2f = new Vector3(1f, 0f, 0.75f);
        
        /// <summary>
        /// A HighSeat adds an offset chosen by flip, and a TwoSeat adds the offset for its
        /// occupancy slot. Every other type starts at the chair's own position.
        /// </summary>
        private static Vector3 GetAnimStartPos(GardenItem chair, GardenItem.OccupiedState occupiedState)
        {
            Debug.Log("occupiedNum: " + chair.occupiedNum);

            var vo      = chair.vo as GardenObjectVO;
            var pos     = chair.transform.localPosition;

            var newPos = pos;
            switch (chair.actionType){
                case GardenActionType.HighSeat:
                    newPos = pos + (vo.flip ? highSeatOffsetFlip : highSeatOffset);
                    break;
                case GardenActionType.TwoSeat:
                    newPos = pos + SetTwoSeatPos(vo, occupiedState);
                    break;
                default:
                    break;
            }
            
            return newPos;
        }

        /// <summary>
        /// First maps to seat1 and Second to seat2, or their flipped forms. For example, an
        /// unflipped Second adds (0.75, 0, -1). Any other state logs an error and falls back to the
        /// first seat's offset.
        /// </summary>
        static Vector3 SetTwoSeatPos(GardenObjectVO vo, GardenItem.OccupiedState occupiedState)
        {
            Debug.Log("vo.flip:" + vo.flip);

            if(occupiedState == GardenItem.OccupiedState.First){
                return vo.flip ? seat1f : seat1;
            }else if(occupiedState == GardenItem.OccupiedState.Second){
                return vo.flip ? seat2f : seat2;
            }else{
                Debug.LogError("GardenChair.SetTwoSeatPos, already set seats");
            }
            return vo.flip ? seat1f : seat1;
        }
    }

}
