/*
 * Drives one garden character's idle behavior: a NavMeshAgent moves it and a SpriteStudio sprite
 * (chip) plays its motions. AutoStart launches StartBranch, which first gives priority to a nearby
 * seat, bed or other unit, then loops forever, choosing between a weighted walk action and waiting
 * with an occasional gesture. Walks go through GoTowardGoal, and most sequences wait on
 * chip.FunctionPlayEnd, which each step overwrites, so only the most recently installed
 * end-of-animation callback is live. Update turns the walk sprite toward the agent's velocity,
 * expires the seat, sleep and talk cooldowns after 60 seconds, and sends a selected unit to a
 * clicked point. Stop, drag and tap handlers cancel coroutines and restart the loop afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.AI;
using Scenes.Garden;

namespace Scenes.Garden
{
    public class GardenWalker : MonoBehaviour
    {
        /// <summary>
        /// Used in two roles: state tracks what the body is doing (walking, waiting, being
        /// dragged), while actionState records the activity entered through the Set...ActionState
        /// methods.
        /// </summary>
        public enum State
        {
            None,
            Wait,
            Walk,
            Seat,
            Surprised,
            Selected,
            Talk,
            Drag,
            Sleep
        }

        public Script_SpriteStudio_Root chip { get; private set; }
        UnityEngine.AI.NavMeshAgent agent { get; set; }
        public State state { get; private set; }
        public State actionState { get; private set; }

        Camera gardenCamera;
        /// <summary>
        /// Handle of the main behavior coroutine; AutoStart, Stop, the click handler, the tap
        /// handler and EndDrag replace it, so it points at whichever chain was started last.
        /// </summary>
        Coroutine co;
        GardenUnit gardenUnit;
        /// <summary>
        /// Counts consecutive Update frames in which the velocity-based walk motion differed from
        /// currentMotion; see Update.
        /// </summary>
        int directionCount;
        /// <summary>
        /// Last motion handed to the chip; its dir decides whether later wait motions face left or
        /// right.
        /// </summary>
        UnitMotion currentMotion = UnitMotion.wait_l;

        /// <summary>
        /// Finds the sprite even if its object is inactive, starts wait_l, and makes the end
        /// callback replay that same animation index, so the idle motion repeats until another
        /// method replaces FunctionPlayEnd.
        /// </summary>
        void Awake()
        {
            agent = GetComponent<NavMeshAgent>();

            if (this.chip == null)
            {
                this.chip = GetComponentInChildren<Script_SpriteStudio_Root>(true);

                int animIndex = this.chip.IndexGetAnimation("wait_l");
                currentMotion = UnitMotion.wait_l;
                this.chip.AnimationPlay(animIndex, 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);

                this.chip.FunctionPlayEnd = (r, o) =>
                {
                    r.AnimationPlay(animIndex, 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
                    return true;
                };
            }
        }

        /// <summary>
        /// Must be called before clicks work: Update returns early while gardenUnit is null, and
        /// the raycast needs gardenCamera.
        /// </summary>
        public void Init(Camera gardenCamera, GardenUnit gardenUnit)
        {
            this.gardenCamera = gardenCamera;
            this.gardenUnit = gardenUnit;
        }

        /// <summary>
        /// Squared-speed threshold for isArrived; 0.125 corresponds to a speed of about 0.35 units
        /// per second.
        /// </summary>
        const float EPS = 0.125f;

        /// <summary>
        /// True only once no path is being computed, the remaining distance is below the stopping
        /// distance, and either the agent has no path or its squared speed is at most EPS. Example:
        /// stoppingDistance 0.5, remaining 0.3 and velocity (0.3,0,0) gives 0.09, so arrived;
        /// velocity (0.5,0,0) gives 0.25, so not yet.
        /// </summary>
        bool isArrived
        {
            get
            {
                if (agent == null)
                {
                    return false;
                }
                if (agent.pathPending)
                {
                    return false;
                }
                if (agent.remainingDistance >= agent.stoppingDistance)
                {
                    return false;
                }
                if (agent.hasPath == false || agent.velocity.sqrMagnitude <= EPS)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// When a coroutine is tracked, every coroutine on this component is stopped, including
        /// walks and talks, before StartBranch begins again after startWaitTime seconds.
        /// </summary>
        public void AutoStart(float startWaitTime = 3)
        {
            if (co != null)
            {
                StopCoroutine(co);
                StopAllCoroutines();
            }
            co = StartCoroutine(StartBranch(startWaitTime));
        }

        /// <summary>
        /// Cooldown counters: each Set...ActionState call increments one and stamps the matching
        /// start time; Update zeroes it 60 real seconds after that stamp, and while it is above
        /// zero the matching choice in StartBranch is skipped.
        /// </summary>
        int seatCount = 0;
        int sleepCount = 0;
        int talkCount = 0;

        /// <summary>
        /// Stamped with Time.realtimeSinceStartup, so the 60-second cooldown keeps running even
        /// when Time.timeScale changes.
        /// </summary>
        float startSeatActionTime = 0f;
        float startSleepActionTime = 0f;
        float startTalkActionTime = 0f;


        /// <summary>
        /// After the wait it clears the occupied item and hides the balloon, handles at most one
        /// nearby item, then enters an endless loop, so any coroutine that yields on it never
        /// resumes past that point.
        /// </summary>
        public IEnumerator StartBranch(float startWaitTime = 3)
        {
            yield return new WaitForSeconds(startWaitTime);

            //再帰呼出し前に、ここに来たら優先して実行する物を一通りチェック
            var unit = GetComponent<GardenUnit>();
            unit.SetOccupiedItem(null);
            unit.balloon.Hide();

            //自分の近くに居るObjっけ見つける
            var scene = GetComponentInParent<GardenScene>();
            // Only items for which IsNear returns true for this unit's id and current position are
            // candidates; one of them is picked uniformly below.
            var objs = scene.FindGardenItems().Where(g => g.IsNear(unit.vo.id, this.transform.position)).ToList();
            Debug.Log("items.Count:" + objs.Count);

            //近くにあったらキャラ同士で会話に優先して入る
            if (objs.Any())
            {
                // Range with int arguments excludes the upper bound, so the index runs from 0 to
                // Count-1.
                var obj = objs[UnityEngine.Random.Range(0, objs.Count)];

                switch (obj.actionType)
                {
                    case GardenActionType.LowSeat:
                    case GardenActionType.HighSeat:
                    case GardenActionType.TwoSeat:

                        // A seat, bed or talk begun within the last 60 seconds blocks the same
                        // action again; the unit then goes straight to the loop below.
                        if (IsBlockToSeat())
                        {
                            Debug.Log("IsBlockToSeat: true");
                        }
                        else
                        {
                            var chair = GetComponent<GardenChair>();
                            // Yielding another IEnumerator runs it inside this coroutine, so the
                            // loop below starts only after the chair sequence completes.
                            yield return chair.GoToChair(this, obj);
                        }

                        break;

                    case GardenActionType.Bed:

                        if (IsBlockToSleep())
                        {
                            Debug.Log("IsBlockToSleep: true");
                        }
                        else
                        {
                            var bed = GetComponent<GardenBed>();
                            yield return bed.GoToBed(this, obj);
                        }

                        break;
                    case GardenActionType.Unit:

                        if (IsBlockToTalk())
                        {
                            Debug.Log("IsBlockToTalk: true");
                        }
                        else
                        {
                            var talk = GetComponent<GardenTalk>();
                            var my_unit = GetComponent<GardenUnit>();
                            var o_unit = (GardenItem)obj as GardenUnit;

                            yield return talk.StartToTalk(my_unit, o_unit);
                        }

                        break;
                }
            }

            // Integer Range(1, 100) yields 1 to 99: values 61 to 99 (39 of 99) choose a walk
            // action and the other 60 choose waiting; after a wait, values 31 to 99 (69 of 99) add
            // a gesture from GetAnimMotion.
            while (true)
            {
                if (UnityEngine.Random.Range(1, 100) > 60)
                {
                    yield return WalkBranch(1.5f, 3f, 6f);
                }
                else
                {
                    yield return StartToWait();
                    yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 5f));

                    if (UnityEngine.Random.Range(1, 100) > 30)
                    {
                        yield return PlayAnim(GetAnimMotion());
                    }
                }

                // Every iteration, walk or not, ends by returning to the wait motion for 1 to 3
                // seconds.
                yield return StartToWait();
                yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
            }
        }

        /// <summary>
        /// Builds all seven candidate enumerators up front, but WalkRandom and FindGardenObject are
        /// iterator methods, so creating them runs none of their code; only the entry at the chosen
        /// index is iterated. The weights listed add up to 160.
        /// </summary>
        IEnumerator WalkBranch(float shortRadius, float midRadius, float longRadius)
        {
            var chair = GetComponent<GardenChair>();
            var bed = GetComponent<GardenBed>();
            var talk = GetComponent<GardenTalk>();

            var actions = new[]{
                    new{ action = WalkRandom(shortRadius)  , w = 20} ,
                    new{ action = WalkRandom(midRadius)    , w = 30} ,
                    new{ action = WalkRandom(longRadius)   , w = 20} ,
                    new{ action = chair.FindChair(this, longRadius)       , w = 30} ,
                    new{ action = bed.FindBed(this, longRadius)         , w = 30} ,
                    new{ action = FindGardenObject(shortRadius)     , w = 15} ,
                    new{ action = talk.FindTalker(this, shortRadius)         , w = 15},
            };

            var i = GardenUtil.RandomIndex(actions.Select(l => l.w));
            Debug.Log(name + " WalkBranch index:" + i);
            yield return actions[i].action;
        }

        /// <summary>
        /// Plays a motion and returns only after its end callback fires; if another animation is
        /// still playing it first waits for that one to end. With fixDir false the motion's name is
        /// kept but the current facing is reused, so a left-facing unit given a right-facing wave
        /// plays it facing left; with fixDir true the motion is used as given.
        /// </summary>
        public IEnumerator PlayAnim(UnitMotion motion, bool fixDir = false)
        {
            Debug.Log("PlayAnim motion:" + motion.name);

            SyncLocalPos();

            bool playEnd = false;
            if (chip.StatusIsPlaying)
            {
                chip.FunctionPlayEnd = (c, o) =>
                {
                    playEnd = true;
                    return true;
                };

                yield return new WaitUntil(() =>
                {
                    return playEnd;
                });
            }

            currentMotion = fixDir ? motion : new UnitMotion(motion.name, currentMotion.dir);

            playEnd = false;
            SpriteStudioExtensions.Play(chip, currentMotion, 1, true);

            chip.FunctionPlayEnd = (c, o) =>
            {
                playEnd = true;
                return true;
            };

            yield return new WaitUntil(() =>
            {
                return playEnd;
            });
        }

        /// <summary>
        /// Stops the agent from moving or rotating the transform and warps the agent to the
        /// transform's local position, so both agree before a scripted animation or after a drag.
        /// GoTowardGoal switches the updates back on.
        /// </summary>
        public void SyncLocalPos()
        {
            agent.updatePosition = false;
            agent.updateRotation = false;
            agent.Warp(transform.localPosition);
        }

        /// <summary>
        /// Weighted pick of an idle gesture; weights total 80, and each group's _01 entry carries
        /// 10 against 5 for the others. All listed motions face left, but PlayAnim's default keeps
        /// the unit's current facing.
        /// </summary>
        static UnitMotion GetAnimMotion()
        {
            var l = new[]{
                    new{ motion = UnitMotion.relax_l_01   , w = 10},
                    new{ motion = UnitMotion.relax_l_02   , w = 5},
                    new{ motion = UnitMotion.relax_l_03   , w = 5},
                    new{ motion = UnitMotion.relax_l_04   , w = 5},

                    new{ motion = UnitMotion.happy_l_01   , w = 10},
                    new{ motion = UnitMotion.happy_l_02   , w = 5},
                    new{ motion = UnitMotion.happy_l_03   , w = 5},
                    new{ motion = UnitMotion.happy_l_04   , w = 5},

                    new{ motion = UnitMotion.wave_l_01    , w = 10},
                    new{ motion = UnitMotion.wave_l_02    , w = 5},
                    new{ motion = UnitMotion.wave_l_03    , w = 5},
                    new{ motion = UnitMotion.wave_l_04    , w = 5}
                };

            var index = GardenUtil.RandomIndex(l.Select(i => i.w));
            return l[index].motion;
        }

        /// <summary>
        /// Returns a flat offset (y is 0) in a random direction whose length is drawn from a band 1
        /// unit either side of radius, floored at 0. Example: radius 3 gives a length between 2 and
        /// 4; radius 0.5 gives 0 to 1.5; a negative radius is logged and treated as 0, giving 0 to
        /// 1.
        /// </summary>
        Vector3 RandomRadius(float radius)
        {
            if (radius < 0f)
            {
                Debug.LogError("GardenWalker.WalkRandom, radius < 0f");
                radius = 0f;
            }

            var long_side = radius<=1f? 0f:radius - 1f;

            radius = UnityEngine.Random.Range(long_side, radius + 1f);

            var radian = UnityEngine.Random.Range(0f, Mathf.PI * 2);
            var x = Mathf.Cos(radian) * radius;
            var z = Mathf.Sin(radian) * radius;

            Debug.Log(string.Format("{0} RandomRadius radius:{1:F} radian:{2:F} x:{3:F} z:{4:F}", this.name, radius, radian, x, z));
            return new Vector3(x, 0, z);
        }

        public IEnumerator WalkRandom(float radius)
        {
            // The goal is relative to the current local position and is passed by ref to
            // GardenRoom.RoundGoalArea before walking, so that call may change it.
            var goal = this.transform.localPosition + RandomRadius(radius);
            GardenRoom.RoundGoalArea(ref goal);
            
            yield return GoTowardGoal(goal);
        }

        /// <summary>
        /// Walks to a random decorative object and reacts to it. Seats, floor spots and beds are
        /// excluded, as is anything that is not a GardenObject. The reaction comes from unit_object
        /// rows matching both this unit's code and the object's code; if none exist, rows with
        /// object code 0 serve as this unit's defaults, and failing those a fixed balloon, emotion
        /// and wave play.
        /// </summary>
        IEnumerator FindGardenObject(float radius)
        {
            var scene = GetComponentInParent<GardenScene>();
            var gardenAssets = scene.gardenAssets;

            var items = scene.FindGardenItems();
            var objs = items
                .Where(i =>
                {
                    switch (i.actionType)
                    {
                        case GardenActionType.LowSeat:
                        case GardenActionType.HighSeat:
                        case GardenActionType.Floor:
                        case GardenActionType.TwoSeat:
                        case GardenActionType.Bed:
                            return false;
                        default:
                            return i is GardenObject;
                    }
                })
                .ToList();

            var unit = GetComponent<GardenUnit>();

            var count = objs.Count();
            if (count > 0)
            {
                var obj = objs[UnityEngine.Random.Range(0, count)];
                var unit_code = (unit.vo as GardenUnitVO).code;
                var obj_code = (obj.vo as GardenObjectVO).code;

                var motions = scene.gardenVO.motions.unit_object.Where(m =>
                {
                    if (m.unit_code == unit_code && m.garden_object_code == obj_code) return true;
                    return false;
                }).ToList();

                // Shows the notice_01 emotion with no balloon for one second before setting off
                // toward the object.
                unit.balloon.SetEmotion(gardenAssets.FindEmotion("notice_01"));
                unit.balloon.SetBalloon(null);
                unit.balloon.Show();

                yield return new WaitForSeconds(1f);
                unit.balloon.Hide();

                Debug.Log(this.name + " GoToward Garden Object, name:" + obj.name);
                // With startFlg false GoTowardGoal ends in StartToWait, so the reaction below
                // plays after the unit has stopped and switched to its wait motion.
                yield return GoTowardGoal(obj.transform.localPosition);

                if (motions.Any())
                {
                    // Only the row's left-facing motion label is read.
                    var motion = motions[GardenUtil.RandomIndex(motions.Select(m => m.weight))];
                    ShowBalloon(gardenAssets, unit, motion.unit_balloon, motion.unit_emotion, UnitMotion.labels[motion.unit_motion_left]);
                }
                else
                {
                    var defaultMotions = scene.gardenVO.motions.unit_object.Where(m =>
                    {
                        if (m.unit_code == unit_code && m.garden_object_code == 0) return true;
                        return false;
                    }).ToList();

                    if (defaultMotions.Any())
                    {
                        var motion = defaultMotions[GardenUtil.RandomIndex(defaultMotions.Select(m => m.weight))];
                        ShowBalloon(gardenAssets, unit, motion.unit_balloon, motion.unit_emotion, UnitMotion.labels[motion.unit_motion_left]);
                    }
                    else
                    {
                        // The fallback wave is picked by the current facing.
                        ShowBalloon(gardenAssets, unit, "balloon_normal", "fun_01", currentMotion.dir == MotionDir.Left ? UnitMotion.wave_l_01 : UnitMotion.wave_r_02);
                    }
                }

                // ShowBalloon leaves the balloon visible; it is hidden here after 2.5 seconds
                // whether or not the motion has ended.
                yield return new WaitForSeconds(2.5f);
                unit.balloon.Hide();
            }
            else
            {
                // With no eligible object, the unit shows anger_01 with a worried motion for one
                // second instead of walking.
                unit.balloon.SetEmotion(gardenAssets.FindEmotion("anger_01"));
                unit.balloon.SetBalloon(null);
                unit.balloon.Show();
                currentMotion = UnitMotion.worry_l_02;
                SpriteStudioExtensions.Play(chip, currentMotion, 1, true);

                yield return new WaitForSeconds(1f);
                unit.balloon.Hide();
            }
        }


        /// <summary>
        /// Plays the motion with its balloon and emotion, and sets the end callback to mark the
        /// unit waiting and play the wait motion facing the same way as that motion. It never hides
        /// the balloon; callers do that.
        /// </summary>
        void ShowBalloon(GardenAssets gardenAssets, GardenUnit unit, string balloon, string emotion, UnitMotion motion)
        {
            unit.balloon.SetBalloon(gardenAssets.FindBalloon(balloon));
            unit.balloon.SetEmotion(gardenAssets.FindEmotion(emotion));
            this.currentMotion = motion;
            SpriteStudioExtensions.Play(chip, currentMotion, 1, true);
            unit.balloon.Show();

            chip.FunctionPlayEnd = (c, o) =>
            {
                state = State.Wait;
                SpriteStudioExtensions.Play(c, motion.dir == MotionDir.Left ? UnitMotion.wait_l : UnitMotion.wait_r, 0, true);
                return true;
            };
        }

        /// <summary>
        /// Each Set...ActionState call records the activity in actionState; the talk, seat and
        /// sleep versions also start their 60-second cooldown, while SetWaitActionState leaves the
        /// counters untouched.
        /// </summary>
        public void SetTalkActionState()
        {
            actionState = State.Talk;
            startTalkActionTime = Time.realtimeSinceStartup;
            talkCount++;
        }

        public void SetWaitActionState()
        {
            actionState = State.Wait;
        }

        public void SetSeatActionState()
        {
            actionState = State.Seat;
            startSeatActionTime = Time.realtimeSinceStartup;
            seatCount++;
        }

        public void SetSleepActionState()
        {
            actionState = State.Sleep;
            startSleepActionTime = Time.realtimeSinceStartup;
            sleepCount++;
        }

        /// <summary>
        /// Clears all three cooldowns at once so every action becomes available again; the start
        /// times are left as they are.
        /// </summary>
        public void ClearBlockCount()
        {
            this.seatCount = 0;
            this.sleepCount = 0;
            this.talkCount = 0;
        }

        /// <summary>
        /// Any count above zero blocks; counts are only ever reset to zero, never decremented.
        /// </summary>
        public bool IsBlockToSeat()
        {
            return seatCount > 0;
        }

        public bool IsBlockToSleep()
        {
            return sleepCount > 0;
        }

        public bool IsBlockToTalk()
        {
            return talkCount > 0;
        }

        /// <summary>
        /// Skips everything, including cooldown expiry, until Init has supplied a unit, and while
        /// the unit is in edit-move mode.
        /// </summary>
        void Update()
        {
            if (gardenUnit == null)
            {
                return;
            }
            if (gardenUnit.editMovable)
            {
                return;
            }

            // Each counter expires 60 real seconds after its last Set...ActionState call; a seat
            // started at 100.0 s is cleared on the first frame after 160.0 s.
            if (seatCount > 0)
            {
                var n = Time.realtimeSinceStartup - startSeatActionTime;
                if (n > 60)
                {
                    seatCount = 0;
                }
            }

            if (sleepCount > 0)
            {
                var n = Time.realtimeSinceStartup - startSleepActionTime;
                if (n > 60)
                {
                    sleepCount = 0;
                }
            }

            if (talkCount > 0)
            {
                var n = Time.realtimeSinceStartup - startTalkActionTime;
                if (n > 60)
                {
                    talkCount = 0;
                }
            }

            // While walking, the sprite follows the velocity direction. A frame whose walk motion
            // differs from currentMotion switches to it and increments directionCount, and a
            // matching frame resets it, so only frames that flip direction each time accumulate;
            // on the seventh such frame in a row (count above 5) AutoStart restarts the behavior.
            // During a talk the count is zeroed first, so that restart never happens.
            if (state == State.Walk)
            {
                if (actionState == State.Talk)
                {
                    directionCount = 0;
                }

                var direction = UnitMotion.FindWalkMotion(agent.velocity);
                if (currentMotion != direction)
                {
                    if (directionCount > 5)
                    {
                        directionCount = 0;
                        AutoStart();
                    }
                    else
                    {
                        directionCount++;
                        currentMotion = direction;
                        SpriteStudioExtensions.Play(chip, direction, 1, true);

                        // Matches the end callback GoTowardGoal installs for its walk motion.
                        chip.FunctionPlayEnd = (r, o) =>
                        {
                            chip.AnimationPlay(-1, 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
                            return true;
                        };
                    }
                }
                else
                {
                    directionCount = 0;
                }
            }
            else
            {
                directionCount = 0;
            }



            // A click only counts while this unit is the selected candidate; the ray hits
            // colliders on the GardenRoom layer within 100 units of the camera.
            if (gardenUnit.candidate && Input.GetMouseButtonDown(0))
            {
                RaycastHit rh;
                Ray ray = gardenCamera.ScreenPointToRay(Input.mousePosition);
                int layerMask = 1 << LayerMask.NameToLayer("GardenRoom");

                if (Physics.Raycast(ray, out rh, 100f, layerMask))
                {
                    Debug.Log("hit:" + rh.point);

                    // Stops just the tracked coroutine before starting the walk, which with
                    // startFlg true returns to StartBranch on arrival.
                    if (co != null)
                    {
                        StopCoroutine(co);
                    }

                    gardenUnit.CandidateOff();

                    co = StartCoroutine(GoTowardGoal(rh.point, true));
                    // Set here as well because GoTowardGoal only sets Walk after the current
                    // animation ends, and Update's walk handling depends on it.
                    this.state = State.Walk;
                }
            }
        }


        /// <summary>
        /// When a coroutine is tracked, every coroutine is stopped; the unit then switches to the
        /// waiting state, and the wait motion starts one frame later.
        /// </summary>
        public void Stop()
        {
            if (co != null)
            {
                StopAllCoroutines();
            }
            co = StartCoroutine(StartToStop());
        }

        IEnumerator StartToStop()
        {
            //位置再同期
            SyncLocalPos();

            this.state = State.Wait;
            this.actionState = State.Wait;
            yield return null;
            this.currentMotion = UnitMotion.wait_l;
            SpriteStudioExtensions.Play(chip, currentMotion, 0, true);
        }

        /// <summary>
        /// Like Stop, but plays item_l first and switches to wait_l from its end callback.
        /// </summary>
        public void StopWithItemMotion()
        {
            if (co != null)
            {
                StopAllCoroutines();
            }
            co = StartCoroutine(StartToStopWithItemMotion());
        }


		IEnumerator StartToStopWithItemMotion()
        {
            //位置再同期
            SyncLocalPos();

            this.state = State.Wait;
            this.actionState = State.Wait;
            yield return null;
            SpriteStudioExtensions.Play(chip, UnitMotion.item_l, 1, true);

            chip.FunctionPlayEnd = (r, o) =>
            {
                this.currentMotion = UnitMotion.wait_l;
                SpriteStudioExtensions.Play(chip, currentMotion, 0, true);
                return true;
            };
        }

        /// <summary>
        /// Clears the end callback so a repeating callback from an earlier motion cannot restart
        /// it, waits for the chip to stop, then hands the goal to the agent at speed 1 and lets it
        /// drive the transform again. The first walk motion comes from the straight line to the
        /// goal; Update refines it from velocity afterwards.
        /// </summary>
        public IEnumerator GoTowardGoal(Vector3 goal, bool startFlg=false)
        {
            chip.FunctionPlayEnd = null;

            yield return new WaitUntil(() =>
            {
                return !chip.StatusIsPlaying;
            });

            agent.destination = goal;
            agent.speed = 1f;
            agent.updatePosition = true;
            agent.updateRotation = true;

            var dir = goal - transform.localPosition;
            currentMotion = UnitMotion.FindWalkMotion(dir);

            SpriteStudioExtensions.Play(chip, currentMotion, 1, true);

            chip.FunctionPlayEnd = (c, o) =>
            {
                c.AnimationPlay(-1, 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
                return true;
            };

            state = State.Walk;
            // One frame passes before isArrived is first checked, so the first check follows an
            // agent update.
            yield return null;

            yield return new WaitUntil(() =>
            {
                return isArrived;
            });

            // If a drag, selection or surprise changed state during the walk, the coroutine ends
            // here and leaves the unit to that handler. Otherwise a click walk (startFlg true)
            // restarts StartBranch after 3 seconds, and any other walk ends in the wait motion so
            // its caller can continue.
            switch (state)
            {
                case State.Surprised:
                case State.Selected:
                case State.Drag:
                    break;
                default:
                    if (startFlg)
                    {
                        yield return StartBranch(3f);
                    }
                    else
                    {
                        yield return StartToWait();
                    }
                    break;
            }
        }

        /// <summary>
        /// Syncs the agent so it no longer moves the unit, waits for any playing animation to
        /// finish, then plays wait_l or wait_r matching the facing of currentMotion.
        /// </summary>
        IEnumerator StartToWait()
        {
            //位置再同期
            SyncLocalPos();
            state = State.Wait;

            if (chip.StatusIsPlaying)
            {
                bool wait_flg = false;

                chip.FunctionPlayEnd = (r, o) =>
                {
                    wait_flg = true;
                    return true;
                };

                yield return new WaitUntil(() =>
                {
                    var flg = true;
                    return wait_flg == flg;
                });
            }
            else
            {
                yield return null;
            }

            currentMotion = currentMotion.dir == MotionDir.Left ? UnitMotion.wait_l : UnitMotion.wait_r;
            SpriteStudioExtensions.Play(chip, currentMotion, 0, true);
            state = State.Wait;
        }

        /// <summary>
        /// Tap reaction: cancels all behavior, then RandomAction picks a motion and resumes
        /// StartBranch afterwards.
        /// </summary>
        public void ShowRandomAction(List<GardenUnitMotionVO> unit_motions, int tapThreshold, int tapCount)
        {
            StopAllCoroutines();
            co = StartCoroutine(RandomAction(unit_motions, tapThreshold, tapCount));
        }

        IEnumerator RandomAction(List<GardenUnitMotionVO> unit_motions, int tapThreshold, int tapCount)
        {
            yield return StartToStop();
            var gardenAssets = GetComponentInParent<GardenAssets>();
            var unit = GetComponent<GardenUnit>();

            // Taps above the threshold select status 2 rows, otherwise status 1; with threshold 3,
            // four taps give 2 and three taps give 1.
            int motion_status = tapCount > tapThreshold ? 2 : 1;

            var motions = unit_motions.Where(u => u.status == motion_status).ToList();

            if (motions.Any())
            {
                var motion = motions[GardenUtil.RandomIndex(motions.Select(u => u.weight))];
                unit.balloon.SetBalloon(gardenAssets.FindBalloon(motion.unit_balloon));
                unit.balloon.SetEmotion(gardenAssets.FindEmotion(motion.unit_emotion));
                currentMotion = UnitMotion.labels[motion.unit_motion_left];

                SpriteStudioExtensions.Play(chip, currentMotion, 1, true);
            }
            else
            {
                // Without matching rows a hard-coded set is used: a think balloon with anger_02
                // and an angry motion when over the threshold, otherwise love_01 with a happy or
                // wave motion, each picked uniformly.
                UnitMotion[] hi = new[]{
                    UnitMotion.happy_l_01, UnitMotion.happy_l_02, UnitMotion.wave_l_01, UnitMotion.wave_l_02
                };

                UnitMotion[] ang = new[]{
                      UnitMotion.angry_l_01,
                      UnitMotion.angry_l_02,
                      UnitMotion.angry_l_03,
                      UnitMotion.angry_l_04,
                };

                unit.balloon.SetBalloon(gardenAssets.FindBalloon("balloon_think"));

                if (tapCount > tapThreshold)
                {
                    unit.balloon.SetEmotion(gardenAssets.FindEmotion("anger_02"));
                    var index = UnityEngine.Random.Range(0, ang.Length);
                    currentMotion = ang[index];
                    SpriteStudioExtensions.Play(chip, currentMotion, 1, true);
                }
                else
                {
                    unit.balloon.SetEmotion(gardenAssets.FindEmotion("love_01"));
                    var index = UnityEngine.Random.Range(0, hi.Length);
                    currentMotion = hi[index];
                    SpriteStudioExtensions.Play(chip, currentMotion, 1, true);
                }
            }

        // When the reaction ends: mark waiting, play the wait motion with the same facing, install
        // a replay callback for it, and hide the balloon.
        chip.FunctionPlayEnd = (c, o) =>
        {
            state = State.Wait;
            currentMotion = currentMotion.dir == MotionDir.Left ? UnitMotion.wait_l : UnitMotion.wait_r;
            SpriteStudioExtensions.Play(chip, currentMotion, 1, true);

            chip.FunctionPlayEnd = (r, oo) =>
            {
                r.AnimationPlay(-1, 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
                return true;
            };

            unit.balloon.Hide();

            return true;
        };

        unit.balloon.Show();

        // The behavior loop resumes after 5 seconds whether or not the motion has ended;
        // StartBranch never finishes, so this coroutine does not either.
        yield return new WaitForSeconds(5f);

        yield return StartBranch(1);
    }

    /// <summary>
    /// Only changes state; a walk in progress sees Selected on arrival and stops there.
    /// </summary>
    public void Selected()
    {
        state = State.Selected;
    }

    /// <summary>
    /// Cancels all behavior and stops the agent from moving the transform, so the drag can position
    /// the unit directly.
    /// </summary>
    public void StartDrag()
    {
        StopAllCoroutines();

        currentMotion = UnitMotion.surprised_l_03;
        SpriteStudioExtensions.Play(chip, currentMotion, 1, true);
        agent.updatePosition = false;
        agent.updateRotation = false;
        this.state = State.Drag;
    }

    /// <summary>
    /// Syncs the agent to where the unit was dropped, shows a random emotion (weights 3, 3, 1, 1, 1
    /// out of 9), plays item_l, and from its end callback plays wait_l and restarts StartBranch
    /// after 2 seconds.
    /// </summary>
    public void EndDrag()
    {
        SyncLocalPos();

        var scene = GetComponentInParent<GardenScene>();
        var gardenAssets = scene.gardenAssets;

        var u = GetComponent<GardenUnit>();

        var l = new[]{
            new { motion = "fun_01"   , w = 3},
            new { motion = "normal_03", w = 3},
            new { motion = "question_01", w = 1},
            new { motion = "surprise_01", w = 1},
            new { motion = "fun_04"     , w = 1}
        };

        var index = GardenUtil.RandomIndex(l.Select(i => i.w));
        var m = l[index].motion;

        u.balloon.SetBalloon(null);
        u.balloon.SetEmotion(gardenAssets.FindEmotion(m));
        u.balloon.Show();

        chip.FunctionPlayEnd = null;
        chip.AnimationStop();
        SpriteStudioExtensions.Play(chip, UnitMotion.item_l, 1, true);

        chip.FunctionPlayEnd = (r, o) =>
        {
            SpriteStudioExtensions.Play(chip, UnitMotion.wait_l, 0, true);
            if (co != null)
            {
                StopCoroutine(co);
            }
            co = StartCoroutine(StartBranch(2f));
            return true;
        };

        // iTween.MoveFrom starts the object at y 0.1 and moves it back to its current position
        // over 0.4 seconds, a short drop on release.
        iTween.MoveFrom(this.gameObject, iTween.Hash("y", 0.1f, "time", 0.4f));
    }
}
}
