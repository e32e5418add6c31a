/*
 * Unit catalog reply made up of one unit and the list of its stories.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class CatalogUnitResVO : BaseVO
	{
		public UnitVO unit;
		public List<StoryVO> stories;
	}
}
