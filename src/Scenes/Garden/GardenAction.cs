/*
 * Plays the action a garden walker performs on a furniture object once it has arrived there. A
 * seat action chains start, loop and end motions. A bed action plays one sleeping motion. Both
 * hold the pose for a randomly weighted number of seconds and then return the walker's chip to its
 * wait motion. The subclasses GardenBed and GardenChair use the protected helpers to pick an
 * optional motion to play on arrival.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Core;
using Core.VO;
using UI = UnityEngine.UI;

using ToList = System.Linq.Enumerable;
using Where = System.Linq.Enumerable;

namespace Scenes.Garden
{
    public class GardenAction : MonoBehaviour
    {
        /// <summary>
        /// Chooses a seat or bed routine from the action type. The object's flip flag picks the
        /// right-facing or left-facing motion variant. Unknown types log an error and yield a
        /// single frame.
        /// </summary>
        public IEnumerator Action(GardenWalker walker, GardenActionType actionType, GardenObject gardenObject)
        {
            var vo = gardenObject.vo as GardenObjectVO;
            
            switch (actionType){
                case GardenActionType.HighSeat:
                    yield return Seat(walker, vo.flip ? UnitMotion.sit_r : UnitMotion.sit_l);
                    break;
                // A TwoSeat uses the same sit motions as a HighSeat. Only the standing position
                // differs, and GardenChair chooses that position.
                case GardenActionType.TwoSeat:
                    yield return Seat(walker, vo.flip ? UnitMotion.sit_r : UnitMotion.sit_l);
                    break;
                case GardenActionType.LowSeat:
                    yield return Seat(walker, vo.flip ? UnitMotion.seiza_r : UnitMotion.seiza_l);
                    break;
                case GardenActionType.Bed:
                    yield return SleepInBed(walker, vo.flip ? UnitMotion.sleeping_r : UnitMotion.sleeping_l);
                    break;
                default:
                    Debug.LogError("unknonw actionType:" + actionType);
                    yield return null;
                    break;
            }
        }

        /// <summary>
        /// Clears the play-end callback and stops the chip, then waits one frame before starting
        /// the sleep motion. After the chosen hold time it switches straight to the wait motion,
        /// with no end motion in between.
        /// </summary>
        static IEnumerator SleepInBed(GardenWalker walker, UnitMotion motion)
        {
            var chip        = walker.chip;
            chip.FunctionPlayEnd = null;
            chip.AnimationStop();

            yield return null;

            SpriteStudioExtensions.Play(chip, motion, 0, true);

            // Hold times in seconds, each with a weight. The weights total 200, so the 25-second
            // entry carries 80 of the 200.
            var lots = new[]
            {
                new { sec = 18f, w = 60 }
              , new { sec = 20f, w = 40 }
              , new { sec = 25f, w = 80 }
              , new { sec = 30f, w = 20 }
            };
            var i = GardenUtil.RandomIndex(lots.Select(l => l.w));

            yield return new WaitForSeconds(lots[i].sec);
            SpriteStudioExtensions.Play(chip, UnitMotion.GetWaitMotion(), 1, true);
        }

        /// <summary>
        /// The motion dictionary must contain the keys "start", "loop" and "end", or the lookups
        /// throw. The start motion plays first, and its play-end callback switches the chip to the
        /// loop motion. After the hold time, the end motion plays, and its callback switches the
        /// chip to the wait motion.
        /// </summary>
        static IEnumerator Seat(GardenWalker walker, Dictionary<string, UnitMotion> motion)
        {
            var chip        = walker.chip;
            // Clearing the callback before stopping means a callback left by an earlier action
            // cannot chain a stale motion onto this one.
            chip.FunctionPlayEnd = null;
            chip.AnimationStop();

            yield return null;

            SpriteStudioExtensions.Play(chip, motion["start"], 1, true);
            chip.FunctionPlayEnd = (c, o)=>{
                return SpriteStudioExtensions.Play(c, motion["loop"], 0, true);
            };

            // Seat hold times lean shorter than sleep hold times. The weights total 100, so 15
            // seconds carries 40 of the 100.
            var lots = new[]
            {
                new { sec =  8f, w =  5 }
              , new { sec = 10f, w = 35 }
              , new { sec = 15f, w = 40 }
              , new { sec = 20f, w = 20 }
            };
            var i = GardenUtil.RandomIndex(lots.Select(l => l.w));

            yield return new WaitForSeconds(lots[i].sec);
            SpriteStudioExtensions.Play(chip, motion["end"], 1, true);
            // Replaces the loop callback. When the end motion finishes, the chip goes to the wait
            // motion rather than back into the loop.
            chip.FunctionPlayEnd = (c, o)=>{
                return SpriteStudioExtensions.Play(c, UnitMotion.GetWaitMotion(), 0, true);
            };
        }

        /// <summary>
        /// Picks the motion a walker may play on reaching a bed. The weights total 100, so
        /// relax_l_01 carries 40 of the 100.
        /// </summary>
        protected static UnitMotion GetAnimToBed()
        {
            var w = new[]
            {
                new { motion = UnitMotion.relax_l_01  , w = 40 }
              , new { motion = UnitMotion.wait_l      , w = 30 }
              , new { motion = UnitMotion.relax_l_04  , w = 10 }
              , new { motion = UnitMotion.wait_back_l , w = 10 }
              , new { motion = UnitMotion.happy_l_01  , w = 10 }
            };
            var i = GardenUtil.RandomIndex(w.Select(l => l.w));
            return w[i].motion;
        }

        /// <summary>
        /// Picks the motion a walker may play on reaching a chair, using the same weighting scheme
        /// as the bed table.
        /// </summary>
        protected static UnitMotion GetAnimToChair()
        {
            var w = new[]
            {
                new { motion = UnitMotion.wave_l_01     , w = 40 }
              , new { motion = UnitMotion.wait_l        , w = 30 }
              , new { motion = UnitMotion.happy_l_01    , w = 20 }
              , new { motion = UnitMotion.wait_back_l   , w = 10 }
            };
            var i = GardenUtil.RandomIndex(w.Select(l => l.w));
            return w[i].motion;
        }
    }
}
