/*
 * Names a custom entry's condition in a single field, condition_name.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class CustomConditionVO : BaseVO
	{
		public string condition_name;
	}
}
