/*
 * Lists regions sorted by position. Clicking a cell plays a sound cue and forwards the region's
 * stories, together with the region itself, to the callback given to Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog {
	public class CatalogRegionsView : TableViewController<CatalogRegionInfo> {
		/// <summary>
		/// Set by Show and called from OnClickRegionTitle, so Show must run before any cell is
		/// clicked.
		/// </summary>
		private Action<List<StoryVO>, RegionVO> callback;
		private CatalogScene scene;

		protected override float CellHeightAtIndex(int index) {
			return 120;
		}

		public void Show(List<RegionVO> regionList, CatalogScene scene, Action<List<StoryVO>, RegionVO> OnClick) {
			this.scene = scene;
			this.callback = OnClick;
			var infos = regionList
				.Select(i => new CatalogRegionInfo(i, scene.sceneAssets, OnClickRegionTitle))
                .OrderBy(i => i.regionVO.position)
                .ToList();
			tableData = infos;
			UpdateContents();
		}

		private void OnClickRegionTitle(RegionVO vo) {
			scene.criSource.Play(5); 
			callback(vo.stories, vo);
		}
	}
}
