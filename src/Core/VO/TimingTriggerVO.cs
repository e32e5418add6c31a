using System;

namespace Core.VO
{
	[Serializable]
	public class TimingTriggerVO : BaseVO
	{
		/// <summary>
		/// The value is the count added to the rate box's custom counter. GetReviewRankUp equals
		/// RateBoxManager's minimum of 5 events, so that rank-up alone lets the box show.
		/// </summary>
		public enum Timing
		{
			GetReviewRankUp = 5,
		}
	}
}
