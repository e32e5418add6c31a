using System;

namespace Core.VO
{
	/// <summary>
	/// Reply to a catalog reward claim: the reward granted.
	/// </summary>
	[Serializable]
	public class CatalogRewardResVO : BaseVO
	{
		public RewardVO reward;
	}
}
