/*
 * Builds a region entry holding the thumbnail sprite found in the scene assets by thumb_path, and
 * a cell that shows that sprite and passes the region to the click action when its button is
 * pressed.
 */
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Catalog {
	public class CatalogRegionInfo {
		public RegionVO regionVO;
		public Sprite asset;
		public UnityAction<RegionVO> onClick;

		public CatalogRegionInfo(RegionVO regionVO, SceneAssets assets, UnityAction<RegionVO> onClick) {
			this.regionVO = regionVO;
			this.asset = assets.Find<Sprite>(regionVO.thumb_path);
			this.onClick = onClick;
		}
	}

	public class CatalogRegionsChildView : TableViewCell<CatalogRegionInfo> {
		public override void UpdateContent(CatalogRegionInfo info) {
			GetComponent<Image>().sprite = info.asset;
			if (info.onClick != null) {
				GetComponent<Button>().SetListener(() => {
					info.onClick(info.regionVO);
				});
			}
		}
	}
}
