/*
 * Pairs a level with base hp and base power values.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class UnitLevelMasterVO : BaseVO
	{
		public int level;
		public int base_hp;
		public int base_power;
	}
}
