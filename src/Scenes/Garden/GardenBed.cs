/*
 * Sends a garden unit to a bed and runs its sleep action there. GoToBed targets a given bed.
 * FindBed picks a random free bed, and falls back to random walking when there is no bed or sleep
 * is blocked. Both follow the same order: enter the sleep state, reserve the bed with Occupied,
 * check that the start position is inside the room, show a sleep balloon, walk there, snap to the
 * spot, maybe play an arrival motion, run GardenAction.Action, then return to the wait state and
 * call Leave. The state from Occupied is handed back to Leave on every path that reserved the bed.
 */
using System.Collections;
using System.Linq;
using Core;
using Core.VO;
using Faye;
using Shared.Modal;
using UnityEngine;
using UnityEngine.UI;

using Extensions = System.Linq.Enumerable;
using ToList = System.Linq.Enumerable;
using Where = System.Linq.Enumerable;

using UI = UnityEngine.UI;


namespace Scenes.Garden
{
    public class GardenBed : GardenAction
    {
        /// <summary>
        /// Works on the bed it is given, without checking whether that bed is already occupied.
        /// </summary>
        public IEnumerator GoToBed(GardenWalker walker, GardenItem bed)
        {
            var scene       = GetComponentInParent<GardenScene>();
            var gardenAssets= scene.gardenAssets;

            Debug.Log("bed pos:" + bed.transform.localPosition.ToStr());
            Debug.Log(name + " GoToward Bed, name:" + bed.name);

            walker.SetSleepActionState();

            // The returned state identifies which slot was taken. Leave needs the same value, so
            // keep it for each exit path.
            var occupiedState = bed.Occupied();

            var bedPos  = GetAnimStartPos(bed, occupiedState);
            Debug.Log("bedPos:" + bedPos.ToStr());

            // A position outside the room releases the bed and ends the routine at once, without
            // walking there.
            if(GardenRoom.IsOutsideOfRoom(bedPos)){
                Debug.LogWarning("can not bed pos:" + bedPos);
                walker.SetWaitActionState();
                bed.Leave(occupiedState);
                yield return null;
                yield break;
            }else{
                var unit        = GetComponent<GardenUnit>();
                unit.balloon.SetEmotion(gardenAssets.FindEmotion("sleep_01"));
                unit.balloon.SetBalloon();
                unit.balloon.Show();

                yield return new WaitForSeconds(1f);

                unit.balloon.Hide();

                yield return walker.GoTowardGoal(bedPos);

                // The position is set exactly to bedPos and synced after the walk, so the action
                // starts from the target spot wherever the walk stopped.
                walker.transform.localPosition  = bedPos;
                walker.SyncLocalPos();

                // The integer Random.Range excludes its maximum and returns 1 to 99. Only 81 to 99
                // pass the check, which is 19 chances in 99.
                if(Random.Range(1, 100) > 80){
                    yield return walker.PlayAnim(GetAnimToBed());
                    yield return new WaitForSeconds(0.5f);
                }

                yield return Action(walker, bed.actionType, bed as GardenObject);
            }

            walker.SetWaitActionState();
            bed.Leave(occupiedState);
        }

        /// <summary>
        /// walkTime is only used for the random-walk fallbacks.
        /// </summary>
        public IEnumerator FindBed(GardenWalker walker, float walkTime)
        {
            var scene       = GetComponentInParent<GardenScene>();
            var gardenAssets= scene.gardenAssets;


            // Keeps only unoccupied items whose action type is Bed.
            var beds = Where.Where(scene.FindGardenItems(), (bed)=>{
                if(bed.occupied) return false;
                switch(bed.actionType){
                    case GardenActionType.Bed: return true;
                    default: return false;
                }
            }).ToList();
            var nBed = beds.Count;

            // A walker blocked from sleeping takes the random-walk branch, because its count is
            // forced to zero.
            if(walker.IsBlockToSleep()) nBed = 0;

            if(0 < nBed){
                walker.SetSleepActionState();
                // With integer arguments the upper bound is exclusive, so the index ranges from 0
                // to nBed - 1.
                var bed    = beds[Random.Range(0, nBed)];
                Debug.Log("bed pos:" + bed.transform.localPosition.ToStr());
                Debug.Log(name + " GoToward Bed, name:" + bed.name);

                var occupiedState = bed.Occupied();

                var bedPos  = GetAnimStartPos(bed, occupiedState);
                Debug.Log("bedPos:" + bedPos.ToStr());

                if(GardenRoom.IsOutsideOfRoom(bedPos)){
                    Debug.LogWarning("can not bed pos:" + bedPos);
                    walker.SetWaitActionState();
                    bed.Leave(occupiedState);
                    yield return walker.WalkRandom(walkTime);
                    yield break;
                }

                var unit        = GetComponent<GardenUnit>();
                unit.balloon.SetEmotion(gardenAssets.FindEmotion("sleep_01"));
                unit.balloon.SetBalloon();
                unit.balloon.Show();

                yield return new WaitForSeconds(1f);

                unit.balloon.Hide();

                yield return walker.GoTowardGoal(bedPos);

                walker.transform.localPosition  = bedPos;
                walker.SyncLocalPos();

                if(Random.Range(1, 100) > 80){
                    yield return walker.PlayAnim(GetAnimToBed());
                    yield return new WaitForSeconds(0.5f);
                }

                yield return Action(walker, bed.actionType, bed as GardenObject);

                walker.SetWaitActionState();
                bed.Leave(occupiedState);
                // Unlike GoToBed, this continues into walker.StartBranch(1f) after the bed is
                // released.
                yield return walker.StartBranch(1f);
            }else{
                yield return walker.WalkRandom(walkTime);
            }
        }

        /// <summary>
        /// The bed's own local position, with no offset for the occupancy slot.
        /// </summary>
        static Vector3 GetAnimStartPos(GardenItem bed, GardenItem.OccupiedState occupiedState)
        {
            return bed.transform.localPosition;
        }
    }
}
