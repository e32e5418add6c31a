/*
 * Achievement progress record; IsNull treats a status of AchievementStatus.None, not a null
 * reference, as absent.
 */
using System.Collections.Generic;

namespace Core.VO
{
	[System.Serializable]
	public class AchievementVO : BaseVO
	{
		public int id;
		public string name;
		public AchievementStatus status;
		public int num; // 現在値
		public int achieve_num; // 達成値
		public List<RewardVO> rewards;

		public bool IsNull ()
		{
			return status == AchievementStatus.None;
		}
	}
}
