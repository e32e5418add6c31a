using UnityEngine;
using System.Collections.Generic;

namespace Scenes.Unit
{
	public class UnitSortLabelAssets : Core.BaseScript
	{
		[SerializeField]
		private List<Sprite> unitSortButtonLabels;

		/// <summary>
		/// The sprite list must be ordered by SortType value; a missing entry throws.
		/// </summary>
		public Sprite GetLabelAsset(SortType sortType)
		{
			return this.unitSortButtonLabels[(int)sortType];
		}
	}
}
