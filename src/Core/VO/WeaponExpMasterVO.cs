using System;

namespace Core.VO
{
	/// <summary>
	/// One row of the weapon exp table: the exp needed to go from level to the next, for weapons
	/// whose level cap is max_level.
	/// </summary>
	[Serializable]
	public class WeaponExpMasterVO : BaseVO
	{
		public int max_level;
		public int level;
		public int exp;

		/// <summary>
		/// Looks the row up in App.core.weaponExpMasterVOs, which the weapon scenes fill; throws
		/// if that table has no row for the pair.
		/// </summary>
		public static int MaxExp(int level, int maxLevel)
		{
			return App.core.weaponExpMasterVOs.Find(m => m.level == level && m.max_level == maxLevel).exp;
		}
	}
}
