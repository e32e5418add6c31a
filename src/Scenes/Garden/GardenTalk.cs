/*
 * Drives one character's attempt to start a conversation in the garden. FindTalker picks a random
 * eligible partner; with none, it shows a sad thought balloon and goes back to random walking.
 * StartToTalk locks both units to each other and walks the initiator to a spot beside the partner
 * chosen by FindTalkDirection. It then looks up emotion, balloon and motion in the scene's
 * unit_unit table: pair rows first, then per-unit default rows, then a fixed emotion lottery. Each
 * side plays its talk in turn through Talk, then both return to wait poses, the lock is released
 * and the partner restarts walking.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using UnityEngine;

namespace Scenes.Garden {
public class GardenTalk : MonoBehaviour {

    //
    // walk --> find others --> go to ohters --> look by others --> talk ~
    //
    public IEnumerator FindTalker(GardenWalker my_walker, float walkTime) {
        Debug.Log("FindTalker");

        var scene = GetComponentInParent<GardenScene>();
        var gardenAssets = scene.gardenAssets;
        var items = scene.FindGardenItems();

        var my_unit = my_walker.GetComponent<GardenUnit>();
        // Candidates come from all items the parent scene reports. The filter keeps other
        // GardenUnits whose walker is not blocked, not talking, seated or sleeping, and not
        // dragged or selected.
        var units = items.Where(i => {
            var unit = i as GardenUnit;
            if (unit == null) {
                return false;
            }
            // Units are compared by vo.id rather than by reference.
            if (unit.vo.id == my_unit.vo.id) {
                return false;
            }
            var walker = unit.GetComponent<GardenWalker>();
            if (walker.IsBlockToTalk()) {
                return false;
            }
            switch (walker.actionState) {
            case GardenWalker.State.Talk:
            case GardenWalker.State.Seat:
            case GardenWalker.State.Sleep:
                return false;
            }
            switch (walker.state) {
            case GardenWalker.State.Drag:
            case GardenWalker.State.Selected:
                return false;
            }
            return true;
        }).ToList();
        var num = units.Count;
        // A blocked initiator takes the no-partner path even when candidates exist.
        if (my_walker.IsBlockToTalk()) {
            num = 0;
        }
        if (num > 0) {
            // Random.Range with int arguments excludes its upper bound, so with 3 candidates the
            // index is 0, 1 or 2.
            var o_unit = units[Random.Range(0, num)] as GardenUnit;
            yield return GetComponent<GardenTalk>().StartToTalk(my_unit, o_unit);
        } else {
            // With no partner, the balloon shows for 2.5 seconds before the walker wanders for
            // walkTime.
            var unit = GetComponent<GardenUnit>();

            unit.balloon.SetEmotion(gardenAssets.FindEmotion("sad_01"));
            unit.balloon.SetBalloon(gardenAssets.FindBalloon("balloon_think"));

            unit.balloon.Show();
            yield return new WaitForSeconds(2.5f);
            unit.balloon.Hide();

            yield return my_walker.WalkRandom(walkTime);
        }

    }

    /// <summary>
    /// Puts both walkers into the talk action state and makes each unit occupy the other, which
    /// calls Occupied on the partner. StartToTalk undoes this at its end with
    /// SetOccupiedItem(null).
    /// </summary>
    static void SetTalkState(GardenUnit my_unit, GardenUnit o_unit) {
        var my_walker = my_unit.GetComponent<GardenWalker>();
        var o_walker = o_unit.GetComponent<GardenWalker>();
        my_walker.SetTalkActionState();
        o_walker.SetTalkActionState();
        my_unit.SetOccupiedItem(o_unit);
        o_unit.SetOccupiedItem(my_unit);
    }


    /// <summary>
    /// dir points from the initiator to the partner, and the returned offset is added to the
    /// partner's position to give the initiator's goal. o_side is always opposite my_side, and the
    /// offset is negated exactly when my_side is Right. Example: dir (2,0,-1) has mixed signs and
    /// |x|-|z| = 1, so it takes the left case, giving offset (1,0,1), my_side Left. dir (-1,0,3)
    /// gives -2, the right case, with offset (-1,0,-1).
    /// </summary>
    static Vector3 FindTalkDirection(Vector3 dir, out MotionDir my_side, out MotionDir o_side) {

        var offsetDir = new Vector3(1f, 0f, 1f);

        if (dir.x > 0f && dir.z > 0f) { // up
            offsetDir *= -1f;
            my_side = MotionDir.Right;
            o_side = MotionDir.Left;
        }
        else if (dir.x <= 0f && dir.z <= 0f) { // down
            my_side = MotionDir.Left;
            o_side = MotionDir.Right;
        }
        else if (Mathf.Abs(dir.x) - Mathf.Abs(dir.z) >= 0f) { // left
            my_side = MotionDir.Left;
            o_side = MotionDir.Right;
        }
        else { // right
            offsetDir *= -1f;
            my_side = MotionDir.Right;
            o_side = MotionDir.Left;
        }
        return offsetDir;
    }

    public IEnumerator StartToTalk(GardenUnit my_unit, GardenUnit o_unit) {

        // Either unit already being occupied ends the talk before any state changes.
        if (my_unit.occupied || o_unit.occupied)
            yield break;

        // Locking runs before the walk, so the partner is already held and stopped while the
        // initiator approaches.
        SetTalkState(my_unit, o_unit);

        var my_walker = my_unit.GetComponent<GardenWalker>();
        var o_walker = o_unit.GetComponent<GardenWalker>();
        o_walker.Stop();
        // Uses this component's own transform as the initiator's position; both sides are
        // localPosition, so they must share a parent space.
        var dir = o_walker.transform.localPosition - transform.localPosition;
        MotionDir my_side, o_side;
        var offsetDir = FindTalkDirection(dir, out my_side, out o_side);

        Debug.Log("walk direction:" + dir);

        yield return my_walker.GoTowardGoal(o_walker.transform.localPosition + offsetDir);

        var scene = GetComponentInParent<GardenScene>();
        var gardenAssets = scene.GetComponent<GardenAssets>();

        // find talk motion
        var my_code = ((GardenUnitVO)my_unit.vo).code / 100;
        var o_code = ((GardenUnitVO)o_unit.vo).code / 100;

        Debug.Log("GardenTalk.StartToTalk, my_code:" + my_code + " o_code:" + o_code);
        Debug.Log("unit_unit.Count:" + scene.gardenVO.motions.unit_unit.Count);

        // Pair rows match in either order, so one row serves both directions; the initiator's slot
        // is chosen below by comparing with unit_code1.
        var motions = scene.gardenVO.motions.unit_unit.Where(t =>
        {
            if (t.unit_code1 == my_code && t.unit_code2 == o_code)
            {
                return true;
            }
            if (t.unit_code1 == o_code && t.unit_code2 == my_code)
            {
                return true;
            }
            return false;
        }).ToList();

        // This lottery is used only when a unit has neither a pair row nor a default row. Equal
        // weights of 20 give each emotion a one-in-five chance, and such a unit gets no motion
        // name, so Talk picks a plain talk motion.
        var lots = new Pair<string, int>[] {
            new Pair<string, int>("fun_01", 20),
            new Pair<string, int>("fun_03", 20),
            new Pair<string, int>("fun_04", 20),
            new Pair<string, int>("normal_03", 20),
            new Pair<string, int>("star_01", 20),
        };

        string my_motion = null;
        string o_motion = null;

        if (motions.Any()) {
            Debug.Log("GardenTalk, moitons found:" + motions.Count);
            var talk = motions[GardenUtil.RandomIndex(motions.Select(m => m.weight))];
            // When both codes are equal this branch is always taken, and the initiator gets slot
            // 1.
            if (my_code == talk.unit_code1) {
                my_unit.balloon.SetEmotion(gardenAssets.FindEmotion(talk.unit_emotion1));
                my_unit.balloon.SetBalloon(gardenAssets.FindBalloon(talk.unit_balloon1));
                my_motion = my_side == MotionDir.Left ? talk.unit_motion1_left : talk.unit_motion1_right;

                o_unit.balloon.SetEmotion(gardenAssets.FindEmotion(talk.unit_emotion2));
                o_unit.balloon.SetBalloon(gardenAssets.FindBalloon(talk.unit_balloon2));
                o_motion = o_side == MotionDir.Left ? talk.unit_motion2_left : talk.unit_motion2_right;
            } else {
                my_unit.balloon.SetEmotion(gardenAssets.FindEmotion(talk.unit_emotion2));
                my_unit.balloon.SetBalloon(gardenAssets.FindBalloon(talk.unit_balloon2));
                my_motion = my_side == MotionDir.Left ? talk.unit_motion2_left : talk.unit_motion2_right;

                o_unit.balloon.SetEmotion(gardenAssets.FindEmotion(talk.unit_emotion1));
                o_unit.balloon.SetBalloon(gardenAssets.FindBalloon(talk.unit_balloon1));
                o_motion = o_side == MotionDir.Left ? talk.unit_motion1_left : talk.unit_motion1_right;
            }
        } else {
            // Default rows have unit_code2 of 0 and use only slot 1. Each unit is resolved on its
            // own, so one may get a default row while the other falls to the lottery.
            var my_default_motions = scene.gardenVO.motions.unit_unit.Where(t => t.unit_code1 == my_code && t.unit_code2 == 0).ToList();
            var o_default_motions = scene.gardenVO.motions.unit_unit.Where(t => t.unit_code1 == o_code && t.unit_code2 == 0).ToList();

            if (my_default_motions.Any()) {
                Debug.Log("GardenTalk, my_default_moitons found:" + my_default_motions.Count);
                var talk = my_default_motions[GardenUtil.RandomIndex(my_default_motions.Select(m => m.weight))];
                my_unit.balloon.SetEmotion(gardenAssets.FindEmotion(talk.unit_emotion1));
                my_unit.balloon.SetBalloon(gardenAssets.FindBalloon(talk.unit_balloon1));
                my_motion = my_side == MotionDir.Left ? talk.unit_motion1_left : talk.unit_motion1_right;
            } else {
                var i = GardenUtil.RandomIndex(lots.Select(l => l.w));
                my_unit.balloon.SetEmotion(gardenAssets.FindEmotion(lots[i].emotion));
                my_unit.balloon.SetBalloon(gardenAssets.FindBalloon("balloon_normal"));
            }

            if (o_default_motions.Any()) {
                Debug.Log("GardenTalk, o_default_moitons found:" + o_default_motions.Count);
                var talk = o_default_motions[GardenUtil.RandomIndex(o_default_motions.Select(m => m.weight))];
                o_unit.balloon.SetEmotion(gardenAssets.FindEmotion(talk.unit_emotion1));
                o_unit.balloon.SetBalloon(gardenAssets.FindBalloon(talk.unit_balloon1));
                o_motion = o_side == MotionDir.Left ? talk.unit_motion1_left : talk.unit_motion1_right;
            } else {
                var i = GardenUtil.RandomIndex(lots.Select(l => l.w));
                o_unit.balloon.SetEmotion(gardenAssets.FindEmotion(lots[i].emotion));
                o_unit.balloon.SetBalloon(gardenAssets.FindBalloon("balloon_normal"));
            }

        }

        // The two talks run in sequence: the partner's starts only after the initiator's PlayAnim
        // finishes.
        yield return Talk(my_motion, my_walker, my_unit, my_side);
        yield return Talk(o_motion, o_walker, o_unit, o_side);

        yield return new WaitForSeconds(1.5f);
        // After the pause each unit turns to a wait pose facing the side it talked toward.
        my_unit.chip.Play(
            (my_side == MotionDir.Left) ? UnitMotion.wait_l : UnitMotion.wait_r,
            rotate: true
        );
        o_unit.chip.Play(
            (o_side == MotionDir.Left) ? UnitMotion.wait_l : UnitMotion.wait_r,
            rotate: true
        );

        my_unit.balloon.Hide();
        o_unit.balloon.Hide();
        o_walker.SetWaitActionState();
        my_walker.SetWaitActionState();
        // Passing null calls Leave on each partner, ending the mutual occupation. Only the
        // partner's walker gets AutoStart here, after 3 seconds.
        my_unit.SetOccupiedItem(null);
        o_unit.SetOccupiedItem(null);
        o_walker.AutoStart(3f);
    }

    /// <summary>
    /// Falls back to a random talk motion for the side when the label is null, empty or missing
    /// from UnitMotion.labels. Then it waits for any animation already playing before showing the
    /// balloon and playing the talk.
    /// </summary>
    static IEnumerator Talk(string motion, GardenWalker walker, GardenUnit unit, MotionDir dir) {
        UnitMotion m;
        if (string.IsNullOrEmpty(motion)) {
            m = FindTalkMotion(dir);
        } else if (!UnitMotion.labels.TryGetValue(motion, out m)) {
            Debug.LogWarning("GardenTalk, not found motion:" + motion);
            m = FindTalkMotion(dir);
        }
        var playEnd = false;
        if (walker.chip.StatusIsPlaying) {
            // This assignment overwrites any earlier FunctionPlayEnd on the chip; the callback
            // sets the flag and returns true.
            walker.chip.FunctionPlayEnd = (c, o) => {
                return (playEnd = true);
            };
            yield return new WaitUntil(() => playEnd);
        }
        unit.balloon.Show();
        yield return walker.PlayAnim(m);
    }

    /// <summary>
    /// Each side has exactly one entry with weight 1, so Right always yields talk_r_01 and Left
    /// talk_l_01.
    /// </summary>
    static UnitMotion FindTalkMotion(MotionDir dir) {
        var lots = new Pair<UnitMotion, MotionDir, int>[] {
            new Pair<UnitMotion, MotionDir, int>(UnitMotion.talk_r_01, MotionDir.Right, 1),
            new Pair<UnitMotion, MotionDir, int>(UnitMotion.talk_l_01, MotionDir.Left, 1),
        };
        var motions = lots.Where(m => m.dir == dir).ToList();
        var index = GardenUtil.RandomIndex(motions.Select(m => m.w));
        return motions[index].motion;
    }
}
}
