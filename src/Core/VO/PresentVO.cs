/*
 * A present-box entry with its reward; a non-null received_at marks it as received history.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class PresentVO : BaseVO
	{
		public int id;
		public string title;
		public string body;
		public int reward_type;
		public RewardVO reward;
		public string received_at;
		public bool IsHistory { get { return received_at != null;} }
	}
}
