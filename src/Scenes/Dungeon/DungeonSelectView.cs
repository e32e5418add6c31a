/*
 * Drives the dungeon selection screen, which has a tab strip, a region list for tabs with
 * region_flg, a dungeon list and a region detail banner. One Init builds the screen fresh from the
 * tab list, and the other restores a previous tab, region and dungeon list. Tab and region clicks
 * ask DungeonScene for data, and views and tab focus only switch inside the callback. The public
 * fields hold the current tab, region and dungeon choice. The show and back methods clear
 * whichever parts no longer apply, and the header's back action depends on whether the tab uses
 * regions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Dungeon
{
    public class DungeonSelectView : Core.BaseScript
    {
        [SerializeField] private ScrollRect tabView;
        [SerializeField] private GameObject tabListItemGO;
        [SerializeField] private RegionListView regionListView;
        [SerializeField] private DungeonListView dungeonListView;
        [SerializeField] private RegionDetailView regionDetailView;
        [SerializeField] private Text warningText;

        [HideInInspector] public List<DungeonTabVO> dungeonTabs;
        [HideInInspector] public DungeonTabVO dungeonTab;
        [HideInInspector] public List<RegionVO> regions;
        [HideInInspector] public RegionVO region;
        [HideInInspector] public List<DungeonVO> dungeons;
        [HideInInspector] public DungeonVO dungeon;

        DungeonTabCellView selectedDungeonTab;
        DungeonScene scene;

        /// <summary>
        /// Fresh entry: the first tab becomes both the current tab and the focused cell, and its
        /// region_flg decides whether the region list or the dungeon list appears.
        /// </summary>
        public void Init(DungeonTabListVO vo, List<Texture2D> textures)
        {
            this.scene = this.GetComponentInParent<DungeonScene>();
            this.dungeonTab = vo.dungeon_tabs[0];
            // Old tab cells are removed before rebuilding, so repeated Init calls do not stack
            // duplicates; textures is read at the same index as dungeon_tabs.
            this.tabView.content.gameObject.RemoveAll<DungeonTabCellView>();
            for (int index = 0; index < vo.dungeon_tabs.Count; index++)
            {
                DungeonTabCellView cell = this.tabView.content.gameObject.AddPrefab<DungeonTabCellView>(this.tabListItemGO);
                cell.Init(vo.dungeon_tabs[index], textures[index], this.OnClickTab);
                if (index == 0)
                {
                    this.selectedDungeonTab = cell;
                    this.selectedDungeonTab.Focus();
                }
            }

            if (vo.dungeon_tabs[0].region_flg)
            {
                this.regionListView.Init(vo.regions, this.scene.sceneAssets, this.OnClickRegionCell);
                this.ShowTab();
                this.ShowRegionList();
            }
            else
            {
                UnityEngine.Debug.Log(scene.multi_flg);
                // Tabs without regions go straight to the dungeon list, passing along the scene's
                // drop-list handler and multi_flg.
                this.dungeonListView.Init(vo.dungeons, this.scene.sceneAssets, this.OnClickDungeonCell, this.scene.ShowDropItemListView, scene.multi_flg);
                this.HideTab();
                this.ShowDungeonList();
            }
        }

        /// <summary>
        /// Restoring entry: focus goes to the cell whose tab is == to vo.dungeon_tab. A non-empty
        /// dungeon list is shown directly, with the region banner only when a region was stored. An
        /// empty dungeon list falls back to the region list.
        /// </summary>
        public void Init(ShowDungeonsVO vo, List<Texture2D> textures)
        {
            this.scene = this.GetComponentInParent<DungeonScene>();
            this.dungeonTab = vo.dungeon_tab;
            this.region = vo.region;
            this.tabView.content.gameObject.RemoveAll<DungeonTabCellView>();
            for (int index = 0; index < vo.dungeon_tabs.Count; index++)
            {
                DungeonTabCellView cell = this.tabView.content.gameObject.AddPrefab<DungeonTabCellView>(this.tabListItemGO);
                cell.Init(vo.dungeon_tabs[index], textures[index], this.OnClickTab);
                if (vo.dungeon_tabs[index] == this.dungeonTab)
                {
                    this.selectedDungeonTab = cell;
                    this.selectedDungeonTab.Focus();
                }
            }

            if (this.dungeonTab.region_flg)
            {
                this.regionListView.Init(vo.regions, this.scene.sceneAssets, this.OnClickRegionCell);
            }

            if (vo.dungeons.Count != 0)
            {
                this.dungeonListView.Init(vo.dungeons, this.scene.sceneAssets, this.OnClickDungeonCell, this.scene.ShowDropItemListView, scene.multi_flg);
                this.ShowDungeonList();
                if (this.region != null)
                {
                    this.regionDetailView.Init(this.region, this.scene.sceneAssets);
                }
            }
            else
            {
                this.ShowRegionList();
            }
        }

        /// <summary>
        /// The previous region and dungeon choice are cleared before fetching, so stale selections
        /// never survive a tab change.
        /// </summary>
        public void OnClickTab(DungeonTabVO tab, DungeonTabCellView cell)
        {
            this.dungeonTab = tab;
            this.regions = null;
            this.region = null;
            this.dungeons = null;
            this.dungeon = null;
            this.scene.cri.Play(7);
            this.scene.SetHeader(this.dungeonTab, Scenes.Home.HomeScene.Load);
            if (tab.region_flg)
            {
                this.scene.GetRegionList(
                    tab,
                    (RegionListVO vo) =>
                    {
                        this.regions = vo.regions;
                        this.regionListView.Init(vo.regions, this.scene.sceneAssets, this.OnClickRegionCell);
                        // Focus moves inside the callback, so the old tab stays highlighted until
                        // the data arrives.
                        if (this.selectedDungeonTab != null)
                        {
                            this.selectedDungeonTab.Unfocus();
                        }
                        this.selectedDungeonTab = cell;
                        cell.Focus();
                        this.ShowRegionList();
                    }
                );
            }
            else
            {
                this.scene.GetDungeonList(
                    tab,
                    (DungeonListVO vo) =>
                    {
                        this.dungeons = vo.dungeons;
                        this.dungeonListView.Init(vo.dungeons, this.scene.sceneAssets, this.OnClickDungeonCell, this.scene.ShowDropItemListView, scene.multi_flg);
                        if (this.selectedDungeonTab != null)
                        {
                            this.selectedDungeonTab.Unfocus();
                        }
                        this.selectedDungeonTab = cell;
                        cell.Focus();
                        this.ShowDungeonList();
                    }
                );
            }
        }

        /// <summary>
        /// region is recorded at once, while the dungeon list and banner are only refreshed when
        /// GetDungeonList calls back.
        /// </summary>
        public void OnClickRegionCell(RegionVO region)
        {
            this.region = region;
            this.scene.cri.Play(1);
            this.scene.GetDungeonList(
                this.dungeonTab,
                region,
                (DungeonListVO vo) =>
                {
                    this.dungeons = vo.dungeons;
                    this.dungeonListView.Init(this.dungeons, this.scene.sceneAssets, this.OnClickDungeonCell, this.scene.ShowDropItemListView, scene.multi_flg);
                    this.regionDetailView.Init(region, this.scene.sceneAssets);
                    ShowDungeonList();
                }
            );
        }

        /// <summary>
        /// The chosen dungeon is stored before the scene handles the click.
        /// </summary>
        public void OnClickDungeonCell(DungeonVO dungeon)
        {
            this.scene.cri.Play(18);
            this.dungeon = dungeon;
            this.scene.OnClickDungeonCell(dungeon);
        }

        /// <summary>
        /// Region list mode drops the region choice, hides the dungeon list and banner, and points
        /// the header's back action at Home.
        /// </summary>
        public void ShowRegionList()
        {
            this.region = null;
            this.dungeonListView.Hide();
            this.regionDetailView.Hide();
            this.regionListView.Show();
            this.scene.SetHeader(this.dungeonTab, Scenes.Home.HomeScene.Load);
        }

        /// <summary>
        /// Dungeon list mode drops the dungeon choice and hides the region list.
        /// </summary>
        public void ShowDungeonList()
        {
            this.dungeon = null;
            this.regionListView.Hide();
            this.dungeonListView.Show();

            // Region tabs hide the tab strip and send the header's back button to
            // BackToRegionList; other tabs keep the strip and return to Home.
            if (this.dungeonTab.region_flg)
            {
                this.tabView.SetActive(false);
                this.regionDetailView.Show();
                this.scene.SetHeader(this.dungeonTab, this.BackToRegionList);
            }
            else
            {
                this.tabView.SetActive(true);
                this.regionDetailView.Hide();
                this.scene.SetHeader(this.dungeonTab, Scenes.Home.HomeScene.Load);
            }
        }

        /// <summary>
        /// Undoes the region drill-down: clears region and dungeons, brings back the region list
        /// and tab strip, and resets the header to go Home.
        /// </summary>
        void BackToRegionList()
        {
            this.region = null;
            this.dungeons = null;
            this.regionListView.Show();
            this.dungeonListView.Hide();
            this.regionDetailView.Hide();
            this.tabView.SetActive(true);
            this.scene.SetHeader(dungeonTab, Scenes.Home.HomeScene.Load);
        }

        public void ShowTab() => this.tabView.SetActive(true);
        public void HideTab() => this.tabView.SetActive(false);
        /// <summary>
        /// Hides every sub-view, including the tab strip, without touching the stored selection.
        /// </summary>
        public void Hide()
        {
            this.regionDetailView.Hide();
            this.regionListView.Hide();
            this.dungeonListView.Hide();
            this.HideTab();
        }
    }
}
