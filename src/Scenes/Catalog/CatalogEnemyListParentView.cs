/*
 * Turns a flat enemy list into table rows of colNum entries each, attaching each enemy's face
 * sprite and the shared init and click callbacks. Init or UpdateEnemyVOs supply the data, and Show
 * rebuilds and redraws the table.
 */
using System.Collections.Generic;
using System.Linq;
using Shared;
using Core.VO;
using UnityEngine;

namespace Scenes.Catalog {
	public class CatalogEnemyListParentView : TableViewController<CatalogEnemyListInfo> {
		private List<EnemyCatalogDetailVO> enemyVOs;
		private int colNum;
		private SceneAssets assets;
		public UnityEngine.Events.UnityAction<CatalogUnitCellView> onInit;
		public UnityEngine.Events.UnityAction<CatalogUnitCellView> onClick;

		protected override float CellHeightAtIndex(int index) {
			return 150f;
		}

		public void Init(List<EnemyCatalogDetailVO> enemies, int colNum, SceneAssets assets, UnityEngine.Events.UnityAction<CatalogUnitCellView> onInit = null, UnityEngine.Events.UnityAction<CatalogUnitCellView> onClick = null) {
			this.enemyVOs = enemies;
			this.colNum = colNum;
			this.assets = assets;
			this.onInit = onInit;
			this.onClick = onClick;
		}

		public void UpdateEnemyVOs(List<EnemyCatalogDetailVO> enemyVOs) {
			this.enemyVOs = enemyVOs;
		}

		public void Show() {
			// Integer division of the index groups consecutive enemies: with colNum 3 and 7
			// enemies, indices 0–2, 3–5 and 6 form rows of 3, 3 and 1.
			var enemyLists = enemyVOs
				.Select((v, i) => new { v, i })
				.GroupBy(v => v.i / this.colNum)
				.Select(g => g.Select(v => v.v).ToList())
				.ToList();
			tableData = enemyLists
				.Select(enemyList => {
					var faceIcons = enemyList.Select(u => assets.Find<Sprite>(u.face_icon_path)).ToList();
					return new CatalogEnemyListInfo(enemyList, faceIcons) {
						onInit = this.onInit,
						onClick = this.onClick
					};
				})
				.ToList();
			UpdateContents(true);
		}
	}
}
