/*
 * Carries one row of units with their face icons and callbacks, and fills a row's fixed set of
 * unit cells from it, one unit per cell in order.
 */
using System.Collections.Generic;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using Scenes.Unit;
using Shared;

namespace Scenes.Catalog {
	public class CatalogListInfo {
		public List<UnitVO> units;
		public List<Sprite> faceIcons;
		public SortType sortType;
		public UnityAction<CatalogUnitCellView> onInit;
		public UnityAction<CatalogUnitCellView> onClick;

		public CatalogListInfo(List<UnitVO> units, List<Sprite> faceIcons, SortType sortType) {
			this.units = units;
			this.faceIcons = faceIcons;
			this.sortType = sortType;
		}
	}

	public class CatalogListChildView : TableViewCell<CatalogListInfo> {
		[SerializeField] List<CatalogUnitCellView> cells;

		public override void UpdateContent(CatalogListInfo info) {
			for (int i = 0; i < cells.Count; i++) {
				var view = cells[i].GetComponent<CatalogUnitCellView>();
				// Extra cells are cleared and hidden; with 4 cells and 2 units, cells 2 and 3 are
				// hidden. Units beyond the cell count are not shown.
				if (info.units.Count > i) {
					view.SetUnitData(info.units[i], info.faceIcons[i], info.onInit, info.onClick);
					if (info.onInit != null) info.onInit(view);
					view.SetActive(true);
				} else {
					view.Clear();
					view.SetActive(false);
				}
			}
		}
	}
}
