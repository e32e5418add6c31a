using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class WeaponEnhanceMasterVO : BaseVO
	{
		public int bronze;
		/// <summary>
		/// Per mille, e.g. 1000 is certain.
		/// </summary>
		public int success_ratio;
		public int fumble_rank_lower_limit;
		public List<ItemVO> item_infos;
	}
}
