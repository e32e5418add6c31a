/*
 * Defines a fixed catalogue of animation motions, each a clip name paired with a facing direction,
 * and picks among them. Every motion is a static readonly instance, and the _r and _l members of
 * each pair share one clip name, differing only in dir. The sit and seiza sets are also grouped
 * into dictionaries keyed by phase, and labels maps string keys to the instances. FindWalkMotion
 * and FindWaitMotion turn a movement vector into one of four directional variants, while
 * GetWaitMotion picks a plain wait motion without any vector.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Scenes.Garden;
using Core;

namespace Core
{
	public class UnitMotion
	{
		/// <summary>
		/// Paired Euler-style rotations: the y angles differ by exactly 180 degrees and the x tilt
		/// is negated between the two.
		/// </summary>
		public static readonly Vector3 leftAngle = new Vector3 (30f, -45f, 0);
		public static readonly Vector3 rightAngle = new Vector3 (-30f, 135f, 0);

		/// <summary>
		/// Only this constructor assigns name and dir, and the setters are private, so a motion
		/// keeps its values once built.
		/// </summary>
		public UnitMotion(string name, MotionDir dir) {
			this.name = name;
			this.dir = dir;
		}

		/// <summary>
		/// Clip name. Every right/left pair in this class carries the _l spelling, so name alone
		/// cannot tell the two apart; use dir or the instance itself.
		/// </summary>
		public string name {
			get;
			private set;
		}
		public MotionDir dir {
			get;
			private set;
		}

		/// <summary>
		/// The right variant uses the same "walk_l" clip name as walk_l, and only MotionDir.Right
		/// distinguishes it; every pair below follows this pattern. UnitMotion does not override
		/// Equals, so motions compare by reference and walk_r differs from walk_l despite equal
		/// names.
		/// </summary>
		public static readonly UnitMotion walk_r = new UnitMotion ("walk_l", MotionDir.Right);
		public static readonly UnitMotion walk_l = new UnitMotion ("walk_l", MotionDir.Left);
		public static readonly UnitMotion walk_back_r = new UnitMotion ("walk_back_l", MotionDir.Right);
		public static readonly UnitMotion walk_back_l = new UnitMotion ("walk_back_l", MotionDir.Left);

		public static readonly UnitMotion wait_r = new UnitMotion ("wait_l", MotionDir.Right);
		public static readonly UnitMotion wait_l = new UnitMotion ("wait_l", MotionDir.Left);
		public static readonly UnitMotion wait_back_r = new UnitMotion ("wait_back_l", MotionDir.Right);
		public static readonly UnitMotion wait_back_l = new UnitMotion ("wait_back_l", MotionDir.Left);
		public static readonly UnitMotion run_r = new UnitMotion ("run_l", MotionDir.Right);
		public static readonly UnitMotion run_l = new UnitMotion ("run_l", MotionDir.Left);
		public static readonly UnitMotion sleeping_r = new UnitMotion ("sleeping_l", MotionDir.Right);
		public static readonly UnitMotion sleeping_l = new UnitMotion ("sleeping_l", MotionDir.Left);
		public static readonly UnitMotion item_r = new UnitMotion ("item_l", MotionDir.Right);
		public static readonly UnitMotion item_l = new UnitMotion ("item_l", MotionDir.Left);
		public static readonly UnitMotion relax_r_01 = new UnitMotion ("relax_l_01", MotionDir.Right);
		public static readonly UnitMotion relax_l_01 = new UnitMotion ("relax_l_01", MotionDir.Left);
		public static readonly UnitMotion relax_r_02 = new UnitMotion ("relax_l_02", MotionDir.Right);
		public static readonly UnitMotion relax_l_02 = new UnitMotion ("relax_l_02", MotionDir.Left);
		public static readonly UnitMotion relax_r_03 = new UnitMotion ("relax_l_03", MotionDir.Right);
		public static readonly UnitMotion relax_l_03 = new UnitMotion ("relax_l_03", MotionDir.Left);
		public static readonly UnitMotion relax_r_04 = new UnitMotion ("relax_l_04", MotionDir.Right);
		public static readonly UnitMotion relax_l_04 = new UnitMotion ("relax_l_04", MotionDir.Left);
		public static readonly UnitMotion happy_r_01 = new UnitMotion ("happy_l_01", MotionDir.Right);
		public static readonly UnitMotion happy_l_01 = new UnitMotion ("happy_l_01", MotionDir.Left);
		public static readonly UnitMotion happy_r_02 = new UnitMotion ("happy_l_02", MotionDir.Right);
		public static readonly UnitMotion happy_l_02 = new UnitMotion ("happy_l_02", MotionDir.Left);
		public static readonly UnitMotion happy_r_03 = new UnitMotion ("happy_l_03", MotionDir.Right);
		public static readonly UnitMotion happy_l_03 = new UnitMotion ("happy_l_03", MotionDir.Left);
		public static readonly UnitMotion happy_r_04 = new UnitMotion ("happy_l_04", MotionDir.Right);
		public static readonly UnitMotion happy_l_04 = new UnitMotion ("happy_l_04", MotionDir.Left);
		public static readonly UnitMotion wave_r_01 = new UnitMotion ("wave_l_01", MotionDir.Right);
		public static readonly UnitMotion wave_l_01 = new UnitMotion ("wave_l_01", MotionDir.Left);
		public static readonly UnitMotion wave_r_02 = new UnitMotion ("wave_l_02", MotionDir.Right);
		public static readonly UnitMotion wave_l_02 = new UnitMotion ("wave_l_02", MotionDir.Left);
		public static readonly UnitMotion wave_r_03 = new UnitMotion ("wave_l_03", MotionDir.Right);
		public static readonly UnitMotion wave_l_03 = new UnitMotion ("wave_l_03", MotionDir.Left);
		public static readonly UnitMotion wave_r_04 = new UnitMotion ("wave_l_04", MotionDir.Right);
		public static readonly UnitMotion wave_l_04 = new UnitMotion ("wave_l_04", MotionDir.Left);
		public static readonly UnitMotion indicate_r = new UnitMotion ("indicate_l", MotionDir.Right);
		public static readonly UnitMotion indicate_l = new UnitMotion ("indicate_l", MotionDir.Left);
		public static readonly UnitMotion tsukkomi_r = new UnitMotion ("tsukkomi_l", MotionDir.Right);
		public static readonly UnitMotion tsukkomi_l = new UnitMotion ("tsukkomi_l", MotionDir.Left);
		public static readonly UnitMotion worry_r_01 = new UnitMotion ("worry_l_01", MotionDir.Right);
		public static readonly UnitMotion worry_l_01 = new UnitMotion ("worry_l_01", MotionDir.Left);
		public static readonly UnitMotion worry_r_02 = new UnitMotion ("worry_l_02", MotionDir.Right);
		public static readonly UnitMotion worry_l_02 = new UnitMotion ("worry_l_02", MotionDir.Left);
		public static readonly UnitMotion worry_r_03 = new UnitMotion ("worry_l_03", MotionDir.Right);
		public static readonly UnitMotion worry_l_03 = new UnitMotion ("worry_l_03", MotionDir.Left);
		public static readonly UnitMotion worry_r_04 = new UnitMotion ("worry_l_04", MotionDir.Right);
		public static readonly UnitMotion worry_l_04 = new UnitMotion ("worry_l_04", MotionDir.Left);
		public static readonly UnitMotion surprised_r_01 = new UnitMotion ("surprised_l_01", MotionDir.Right);
		public static readonly UnitMotion surprised_l_01 = new UnitMotion ("surprised_l_01", MotionDir.Left);
		public static readonly UnitMotion surprised_r_02 = new UnitMotion ("surprised_l_02", MotionDir.Right);
		public static readonly UnitMotion surprised_l_02 = new UnitMotion ("surprised_l_02", MotionDir.Left);
		public static readonly UnitMotion surprised_r_03 = new UnitMotion ("surprised_l_03", MotionDir.Right);
		public static readonly UnitMotion surprised_l_03 = new UnitMotion ("surprised_l_03", MotionDir.Left);
		public static readonly UnitMotion surprised_r_04 = new UnitMotion ("surprised_l_04", MotionDir.Right);
		public static readonly UnitMotion surprised_l_04 = new UnitMotion ("surprised_l_04", MotionDir.Left);
		public static readonly UnitMotion talk_r_01 = new UnitMotion ("talk_l_01", MotionDir.Right);
		public static readonly UnitMotion talk_l_01 = new UnitMotion ("talk_l_01", MotionDir.Left);
		public static readonly UnitMotion talk_r_02 = new UnitMotion ("talk_l_02", MotionDir.Right);
		public static readonly UnitMotion talk_l_02 = new UnitMotion ("talk_l_02", MotionDir.Left);
		public static readonly UnitMotion talk_r_03 = new UnitMotion ("talk_l_03", MotionDir.Right);
		public static readonly UnitMotion talk_l_03 = new UnitMotion ("talk_l_03", MotionDir.Left);
		public static readonly UnitMotion talk_r_04 = new UnitMotion ("talk_l_04", MotionDir.Right);
		public static readonly UnitMotion talk_l_04 = new UnitMotion ("talk_l_04", MotionDir.Left);
		public static readonly UnitMotion angry_r_01 = new UnitMotion ("angry_l_01", MotionDir.Right);
		public static readonly UnitMotion angry_l_01 = new UnitMotion ("angry_l_01", MotionDir.Left);
		public static readonly UnitMotion angry_r_02 = new UnitMotion ("angry_l_02", MotionDir.Right);
		public static readonly UnitMotion angry_l_02 = new UnitMotion ("angry_l_02", MotionDir.Left);
		public static readonly UnitMotion angry_r_03 = new UnitMotion ("angry_l_03", MotionDir.Right);
		public static readonly UnitMotion angry_l_03 = new UnitMotion ("angry_l_03", MotionDir.Left);
		public static readonly UnitMotion angry_r_04 = new UnitMotion ("angry_l_04", MotionDir.Right);
		public static readonly UnitMotion angry_l_04 = new UnitMotion ("angry_l_04", MotionDir.Left);

		/// <summary>
		/// Sitting set: start, loop and end motions plus drinking and sleeping variants, also
		/// reachable through sit_r and sit_l.
		/// </summary>
		public static readonly UnitMotion sit_start_r = new UnitMotion ("sit_start_l", MotionDir.Right);
		public static readonly UnitMotion sit_start_l = new UnitMotion ("sit_start_l", MotionDir.Left);
		public static readonly UnitMotion sit_loop_r = new UnitMotion ("sit_loop_l", MotionDir.Right);
		public static readonly UnitMotion sit_loop_l = new UnitMotion ("sit_loop_l", MotionDir.Left);
		public static readonly UnitMotion sit_end_r = new UnitMotion ("sit_end_l", MotionDir.Right);
		public static readonly UnitMotion sit_end_l = new UnitMotion ("sit_end_l", MotionDir.Left);
		public static readonly UnitMotion sit_drinking_r = new UnitMotion ("sit_drinking_l", MotionDir.Right);
		public static readonly UnitMotion sit_drinking_l = new UnitMotion ("sit_drinking_l", MotionDir.Left);
		public static readonly UnitMotion sit_sleeping_r = new UnitMotion ("sit_sleeping_l", MotionDir.Right);
		public static readonly UnitMotion sit_sleeping_l = new UnitMotion ("sit_sleeping_l", MotionDir.Left);

		/// <summary>
		/// Groups the right-facing sit motions under the fixed keys start, loop, end, drink and
		/// sleep. Static initializers run in textual order, so this table must stay below the
		/// fields it references; if it were moved above them it would capture nulls. Indexing with
		/// any other key throws KeyNotFoundException.
		/// </summary>
		public static readonly Dictionary<string, UnitMotion> sit_r = new Dictionary<string, UnitMotion> {
			{ "start", sit_start_r }, { "loop", sit_loop_r }, { "end", sit_end_r }, { "drink", sit_drinking_r }, { "sleep", sit_sleeping_r }
		};
		/// <summary>
		/// Left-facing counterpart with the same five keys, so one key works with either table once
		/// a side is chosen.
		/// </summary>
		public static readonly Dictionary<string, UnitMotion> sit_l = new Dictionary<string, UnitMotion> {
			{ "start", sit_start_l }, { "loop", sit_loop_l }, { "end", sit_end_l }, { "drink", sit_drinking_l }, { "sleep", sit_sleeping_l }
		};
		/// <summary>
		/// Seiza motions mirror the sit set one to one: the same five phases and the same _l clip
		/// naming for both directions.
		/// </summary>
		public static readonly UnitMotion seiza_start_r = new UnitMotion ("seiza_start_l", MotionDir.Right);
		public static readonly UnitMotion seiza_start_l = new UnitMotion ("seiza_start_l", MotionDir.Left);
		public static readonly UnitMotion seiza_loop_r = new UnitMotion ("seiza_loop_l", MotionDir.Right);
		public static readonly UnitMotion seiza_loop_l = new UnitMotion ("seiza_loop_l", MotionDir.Left);
		public static readonly UnitMotion seiza_end_r = new UnitMotion ("seiza_end_l", MotionDir.Right);
		public static readonly UnitMotion seiza_end_l = new UnitMotion ("seiza_end_l", MotionDir.Left);
		public static readonly UnitMotion seiza_drinking_r = new UnitMotion ("seiza_drinking_l", MotionDir.Right);
		public static readonly UnitMotion seiza_drinking_l = new UnitMotion ("seiza_drinking_l", MotionDir.Left);
		public static readonly UnitMotion seiza_sleeping_r = new UnitMotion ("seiza_sleeping_l", MotionDir.Right);
		public static readonly UnitMotion seiza_sleeping_l = new UnitMotion ("seiza_sleeping_l", MotionDir.Left);

		/// <summary>
		/// Same key set as sit_r, so the seiza and sit tables can be swapped without changing keys.
		/// </summary>
		public static readonly Dictionary<string, UnitMotion> seiza_r = new Dictionary<string, UnitMotion> {
			{ "start", seiza_start_r }, { "loop", seiza_loop_r }, { "end", seiza_end_r }, { "drink", seiza_drinking_r }, { "sleep", seiza_sleeping_r }
		};
		public static readonly Dictionary<string, UnitMotion> seiza_l = new Dictionary<string, UnitMotion> {
			{ "start", seiza_start_l }, { "loop", seiza_loop_l }, { "end", seiza_end_l }, { "drink", seiza_drinking_l }, { "sleep", seiza_sleeping_l }
		};

		/// <summary>
		/// Maps label strings to motion instances. Single-variant motions (walk, walk_back, wait,
		/// wait_back, run, indicate, item, sleeping, tsukkomi) answer both bare and with an _01
		/// suffix, and both keys give the same instance; numbered motions such as relax or angry
		/// exist only as _01 to _04. Keys use a true _r/_l direction even though the clip names are
		/// always _l. A duplicate key throws during static initialization, making the whole type
		/// unusable. readonly fixes only the reference, not the contents.
		/// </summary>
		public static readonly Dictionary<string, UnitMotion> labels = new Dictionary<string, UnitMotion> {
			{ "walk_r", walk_r }, { "walk_l", walk_l }, { "walk_r_01", walk_r }, { "walk_l_01", walk_l },
			{ "walk_back_r", walk_back_r }, { "walk_back_l", walk_back_l }, { "walk_back_r_01", walk_back_r }, { "walk_back_l_01", walk_back_l },
			{ "wait_r", wait_r }, { "wait_l", wait_l }, { "wait_r_01", wait_r }, { "wait_l_01", wait_l },
			{ "wait_back_r", wait_back_r }, { "wait_back_l", wait_back_l }, { "wait_back_r_01", wait_back_r }, { "wait_back_l_01", wait_back_l },
			{ "run_r", run_r }, { "run_l", run_l }, { "run_r_01", run_r }, { "run_l_01", run_l },
			{ "indicate_r", indicate_r }, { "indicate_l", indicate_l }, { "indicate_r_01", indicate_r }, { "indicate_l_01", indicate_l },
			{ "item_r", item_r }, { "item_l", item_l }, { "item_r_01", item_r }, { "item_l_01", item_l },
			{ "sleeping_r", sleeping_r }, { "sleeping_l", sleeping_l }, { "sleeping_r_01", sleeping_r }, { "sleeping_l_01", sleeping_l },
			{ "relax_r_01", relax_r_01 }, { "relax_l_01", relax_l_01 }, { "relax_r_02", relax_r_02 }, { "relax_l_02", relax_l_02 },
			{ "relax_r_03", relax_r_03 }, { "relax_l_03", relax_l_03 }, { "relax_r_04", relax_r_04 }, { "relax_l_04", relax_l_04 },
			{ "happy_r_01", happy_r_01 }, { "happy_l_01", happy_l_01 }, { "happy_r_02", happy_r_02 }, { "happy_l_02", happy_l_02 },
			{ "happy_r_03", happy_r_03 }, { "happy_l_03", happy_l_03 }, { "happy_r_04", happy_r_04 }, { "happy_l_04", happy_l_04 },
			{ "wave_r_01", wave_r_01 }, { "wave_l_01", wave_l_01 }, { "wave_r_02", wave_r_02 }, { "wave_l_02", wave_l_02 },
			{ "wave_r_03", wave_r_03 }, { "wave_l_03", wave_l_03 }, { "wave_r_04", wave_r_04 }, { "wave_l_04", wave_l_04 },
			{ "worry_r_01", worry_r_01 }, { "worry_l_01", worry_l_01 }, { "worry_r_02", worry_r_02 }, { "worry_l_02", worry_l_02 },
			{ "worry_r_03", worry_r_03 }, { "worry_l_03", worry_l_03 }, { "worry_r_04", worry_r_04 }, { "worry_l_04", worry_l_04 },
			{ "surprised_r_01", surprised_r_01 }, { "surprised_l_01", surprised_l_01 }, { "surprised_r_02", surprised_r_02 }, { "surprised_l_02", surprised_l_02 },
			{ "surprised_r_03", surprised_r_03 }, { "surprised_l_03", surprised_l_03 }, { "surprised_r_04", surprised_r_04 }, { "surprised_l_04", surprised_l_04 },
			{ "talk_r_01", talk_r_01 }, { "talk_l_01", talk_l_01 }, { "talk_r_02", talk_r_02 }, { "talk_l_02", talk_l_02 },
			{ "talk_r_03", talk_r_03 }, { "talk_l_03", talk_l_03 }, { "talk_r_04", talk_r_04 }, { "talk_l_04", talk_l_04 },
			{ "tsukkomi_r", tsukkomi_r }, { "tsukkomi_l", tsukkomi_l }, { "tsukkomi_r_01", tsukkomi_r }, { "tsukkomi_l_01", tsukkomi_l },
			{ "angry_r_01", angry_r_01 }, { "angry_l_01", angry_l_01 }, { "angry_r_02", angry_r_02 }, { "angry_l_02", angry_l_02 },
			{ "angry_r_03", angry_r_03 }, { "angry_l_03", angry_l_03 }, { "angry_r_04", angry_r_04 }, { "angry_l_04", angry_l_04 },
			{ "sit_start_r", sit_start_r }, { "sit_start_l", sit_start_l }, { "sit_loop_r", sit_loop_r }, { "sit_loop_l", sit_loop_l },
			{ "sit_end_r", sit_end_r }, { "sit_end_l", sit_end_l }, { "sit_drinking_r", sit_drinking_r }, { "sit_drinking_l", sit_drinking_l },
			{ "sit_sleeping_r", sit_sleeping_r }, { "sit_sleeping_l", sit_sleeping_l },
			{ "seiza_start_r", seiza_start_r }, { "seiza_start_l", seiza_start_l }, { "seiza_loop_r", seiza_loop_r }, { "seiza_loop_l", seiza_loop_l },
			{ "seiza_end_r", seiza_end_r }, { "seiza_end_l", seiza_end_l }, { "seiza_drinking_r", seiza_drinking_r }, { "seiza_drinking_l", seiza_drinking_l },
			{ "seiza_sleeping_r", seiza_sleeping_r }, { "seiza_sleeping_l", seiza_sleeping_l }
		};

		/// <summary>
		/// Chooses among walk_r, walk_l, walk_back_r and walk_back_l from the x and z of v; y is
		/// ignored and scaling v changes nothing. The branches split the plane along z = x and z =
		/// -x: back_r when z-x &gt; 0 and z+x &gt; 0, walk_r when z-x &lt;= 0 and z+x &gt; 0,
		/// walk_l when both are &lt;= 0, back_l when z-x &gt; 0 and z+x &lt;= 0. The zero vector
		/// alone breaks this pattern: it lands in the first branch and returns walk_r.
		/// </summary>
		public static UnitMotion FindWalkMotion(Vector3 v)
		{
			// 左上右
			if (v.x >= 0f) {
				// 左上
				if (v.z >= 0f) {
					// (1,0,2) gives 2-1 > 0 and walk_back_r; (2,0,1) gives walk_r, as does equal x
					// and z.
					return (v.z - v.x > 0f) ? walk_back_r : walk_r;
				// 右上
				} else {
					// (2,0,-1) gives 1 > 0 and walk_r; (1,0,-2) gives -1 and walk_l.
					return (v.z + v.x > 0f) ? walk_r : walk_l;
				}
			// 左下右
			} else {
				// 左下
				if (v.z >= 0f) {
					// (-1,0,2) gives 1 > 0 and walk_back_r; (-2,0,1) gives -1 and walk_back_l.
					return (v.z + v.x > 0f) ? walk_back_r : walk_back_l;
					// 右下
				} else {
					// (-2,0,-1) gives -1+2 = 1 > 0 and walk_back_l; (-1,0,-2) gives -1 and walk_l.
					return (v.z - v.x > 0f) ? walk_back_l : walk_l;
				}
			}
		}

		/// <summary>
		/// Applies the same sector test as FindWalkMotion branch for branch and returns the wait
		/// variants, so one vector gives matching results in both, such as walk_back_l with
		/// wait_back_l. The zero vector again yields wait_r.
		/// </summary>
		public static UnitMotion FindWaitMotion(Vector3 v)
		{
			// 左上右
			if (v.x >= 0f) {
				// 左上
				if (v.z >= 0f) {
					return (v.z - v.x > 0f) ? wait_back_r : wait_r;
					// 右上
				} else {
					return (v.z + v.x > 0f) ? wait_r : wait_l;
				}
				// 左下右
			} else {
				// 左下
				if (v.z >= 0f) {
					return (v.z + v.x > 0f) ? wait_back_r : wait_back_l;
					// 右下
				} else {
					return (v.z - v.x > 0f) ? wait_back_l : wait_l;
				}
			}
		}

		/// <summary>
		/// Returns wait_l or wait_r without looking at any vector, so it never yields a back-facing
		/// wait.
		/// </summary>
		public static UnitMotion GetWaitMotion()
		{
			// Each entry is built from a motion and the integer 1.
			cf<UnitMotion, int>[] arr = {
				new cf<UnitMotion, int>(UnitMotion.wait_l, 1),
				new cf<UnitMotion, int>(UnitMotion.wait_r, 1),
			};

			// The w values of the entries, in array order, go to GardenUtil.RandomIndex, and the
			// returned index selects the entry. It must lie in 0..1, or the array access throws
			// IndexOutOfRangeException.
			var index = GardenUtil.RandomIndex(arr.Select(l => l.w));

			return arr[index].motion;
		}
	}
}
