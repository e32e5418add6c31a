/*
 * A serializable value object with one field, shihou_point.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class UnitBlessVO : BaseVO
	{
		public int shihou_point;
	}
}
