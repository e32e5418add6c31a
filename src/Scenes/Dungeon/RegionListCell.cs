/*
 * Scrollable region list: RegionListView turns each RegionVO into a RegionInfo that carries its
 * thumbnail and click callback, and the table view hands those to RegionListCell to draw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using System.Linq;
using System;
using UnityEngine.Events;

namespace Scenes.Dungeon
{
    public class RegionListCell : Shared.TableViewCell<RegionInfo>
    {
        [SerializeField] private Image newIcon;
        [SerializeField] private Image clearIcon;
        [SerializeField] private Image chapterImage;
        [SerializeField] private Button button;

        public override void UpdateContent(RegionInfo info)
        {
            // A click passes the region VO back through the callback stored in the info.
            this.button.SetListener(() => info.onClickRegionCell.Invoke(info.vo));
            this.newIcon.SetActive(info.vo.new_flg);
            this.clearIcon.SetActive(info.vo.clear_flg);
            this.chapterImage.sprite = info.asset;
            // Regions with selectable_flg false stay visible but cannot be clicked.
            if (info.vo.selectable_flg == false)
            {
                this.button.SetInteractable(false);
            }
            else
            {
                this.button.SetInteractable(true);
            }
        }
    }

    /// <summary>
    /// Per-row data; the thumbnail is looked up once here from thumb_path, so redrawing a cell
    /// needs no asset lookup.
    /// </summary>
    public class RegionInfo
    {
        public RegionVO vo;
        public Sprite asset;
        public Action<RegionVO> onClickRegionCell;

        public RegionInfo(RegionVO vo, SceneAssets assets, Action<RegionVO> onClickRegionCell)
        {
            this.vo = vo;
            this.asset = assets.Find<Sprite>(vo.thumb_path);
            this.onClickRegionCell = onClickRegionCell;
        }
    }

    public class RegionListView : Shared.TableViewController<RegionInfo>
    {
        public void Init(List<RegionVO> regions, SceneAssets assets, Action<RegionVO> onClickRegionCell)
        {
            // Each call rebuilds the whole table data from the given regions.
            this.tableData = regions.Select((region) => new RegionInfo(region, assets, onClickRegionCell)).ToList();
            UpdateContents(true);
        }

        /// <summary>
        /// Every row is a fixed 120 units tall.
        /// </summary>
        protected override float CellHeightAtIndex(int index) => 120;
        public void Show() => this.SetActive(true);
        public void Hide() => this.SetActive(false);
    }
}
