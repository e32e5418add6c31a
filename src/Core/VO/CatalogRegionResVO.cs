/*
 * Catalog reply that carries a list of regions as its single field.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class CatalogRegionResVO : BaseVO
	{
		public List<RegionVO> regions;
	}
}
