/*
 * A unit ability's name, description and level.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class UnitAbilityVO : BaseVO
	{
		public string name;
		public string description;
		public int level;
	}
}
