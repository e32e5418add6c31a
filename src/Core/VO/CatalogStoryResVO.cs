/*
 * Story catalog reply that carries its regions in a single list field.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class CatalogStoryResVO : BaseVO
	{
		public List<RegionVO> regions;
	}
}
