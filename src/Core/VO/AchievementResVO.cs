/*
 * Reply with the player's achievements split by term, the seconds left in the daily and weekly
 * terms, the next achievement and the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
	[Serializable]
	public class AchievementResVO : BaseVO
	{
		public List<AchievementVO> normal_achievements;
		public List<AchievementVO> daily_achievements;
		public List<AchievementVO> weekly_achievements;
		public int daily_remain_seconds;
		public int weekly_remain_seconds;
		public AchievementVO next_achievement;
		public PlayerVO player;

		/// <summary>
		/// These three getters return the serialized lists themselves, so changes made through them
		/// reach the fields.
		/// </summary>
		public List<AchievementVO> normals { get { return normal_achievements; } }

		public List<AchievementVO> dailies { get { return daily_achievements; } }

		public List<AchievementVO> weeklies { get { return weekly_achievements; } }

		/// <summary>
		/// Every term in one new list: anytime, then daily, then weekly.
		/// </summary>
		public List<AchievementVO> all
		{
			// Concat throws when any of the three lists is null, so every term must be present in
			// the reply.
			get { return normals.Concat(dailies).Concat(weeklies).ToList(); }
		}
	}
}
