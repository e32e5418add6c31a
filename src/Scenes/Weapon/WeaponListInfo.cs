/*
 * Data for one row of the weapon table: the weapons in that row, the sort type, the cell
 * callbacks, the selected id, whether to show names, the ids of weapons in a deck, and the scene
 * assets.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using Core.VO;

namespace Scenes.Weapon {
	/// <summary>
	/// TableView用のデータクラス.
	/// </summary>
	public class WeaponListInfo
	{
		public List<WeaponVO> weapons;
		public SortType sortType;
		public UnityAction<WeaponCellView> onInit;
		public UnityAction<WeaponCellView> onClick;
		public UnityAction<WeaponCellView> onLongTap;
		public int selectedId;
		public bool showWeaponName;
		public List<int> inDeckWeaponIds;
		public SceneAssets sceneAssets;

		/// <summary>
		/// The three cell callbacks are not constructor parameters and stay null unless assigned
		/// afterwards, as WeaponListParentView does with an object initializer.
		/// </summary>
		public WeaponListInfo(
			List<WeaponVO> weapons,
			SortType sortType,
			List<int> inDeckWeaponIds,
			SceneAssets sceneAssets,
			int selectedId = 0,
			bool showWeaponName = false
		)
		{
			this.weapons = weapons;
			this.sortType = sortType;
			this.selectedId = selectedId;
			this.showWeaponName = showWeaponName;
			this.inDeckWeaponIds = inDeckWeaponIds;
			this.sceneAssets = sceneAssets;
		}
	}
}
