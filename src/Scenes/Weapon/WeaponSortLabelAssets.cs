/*
 * Maps a SortType to a sprite by using its integer value as the index into weaponSortButtonLabels,
 * so the list must follow the enum's order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.Weapon
{
	public class WeaponSortLabelAssets : Core.BaseScript
	{
		[SerializeField]
		private List<Sprite> weaponSortButtonLabels;

		public Sprite GetLabelAsset(SortType sortType) {
			return weaponSortButtonLabels[(int)sortType];
		}
	}
}
