using System;

namespace Core.VO
{
	/// <summary>
	/// One row of the unit exp table: the exp needed to go from level to the next, for units whose
	/// level cap is max_level.
	/// </summary>
	[Serializable]
	public class UnitExpMasterVO : BaseVO
	{
		public int max_level;
		public int level;
		public int exp;

		/// <summary>
		/// Looks the row up in App.core.unitExpMasterVOs, which UnitScene fills; throws if that
		/// table has no row for the pair.
		/// </summary>
		public static int MaxExp(int level, int maxLevel)
		{
			return App.core.unitExpMasterVOs.Find(m => m.level == level && m.max_level == maxLevel).exp;
		}
	}
}
