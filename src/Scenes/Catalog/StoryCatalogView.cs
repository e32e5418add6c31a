/*
 * Shows the story catalog. Two tabs choose main or event stories, the chosen set's regions are
 * listed, and picking a region swaps to its story list with a region detail panel. Each story set
 * is kept once fetched, and later tab switches reuse it. Init wires the tabs before Show supplies
 * the main stories.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Scenes.Dungeon;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog {
	public class StoryCatalogView : BaseScript {
		[SerializeField] List<Toggle> storyTabs;
		[SerializeField] RegionDetailView regionDetailView;
		[SerializeField] CatalogRegionsView regionsView;
		[SerializeField] CatalogStoriesView storiesView;

		private CatalogScene scene;
		private CatalogStoryResVO mainStories;
		private CatalogStoryResVO eventStories;

		public void Init(CatalogScene scene) {
			this.scene = scene;
			InitStoryListTab();
			OnToggle();
		}

		public void Show(CatalogStoryResVO vo) {
			storyTabs[0].isOn = true;
			storyTabs[1].isOn = false;
			mainStories = vo;
			ShowRegions(vo.regions);
		}

		private void InitStoryListTab() {
			storyTabs[0].SetListener(e => {
				LoadStories(e, StoryType.Main);
				OnToggle();
			});
			storyTabs[1].SetListener(e => {
				LoadStories(e, StoryType.Event);
				OnToggle();
			});
		}

		public void LoadStories(bool enable, StoryType storyType) {
			// Toggle listeners also fire when a tab turns off; only the tab turning on loads.
			if (!enable) return;
			App.layer.modal.ShowLoading(1.4f);
			switch (storyType) {
				case StoryType.Main:
					if (mainStories != null) {
						ShowRegions(mainStories.regions);
					} else {
						// Main stories not yet fetched are requested from the catalog proxy;
						// ShowRegions then hides the loading overlay.
						App.proxy.catalog.GetMainStories()
							.Done(s => {
								mainStories = s;
								ShowRegions(mainStories.regions);
							})
							.Catch(BaseScene.ShowError);
					}
					break;
				case StoryType.Event:
					if (eventStories != null) {
						ShowRegions(eventStories.regions);
					} else {
						scene.LoadEventStory(vo => {
							eventStories = vo;
							ShowRegions(eventStories.regions);
							App.layer.modal.HideLoading();
						});
					}
					break;
			}
		}

		private void OnToggle() {
			foreach (var toggle in storyTabs) {
				if (toggle.isOn) {
					// The selected tab gets a white label and the others a fixed color.
					toggle.gameObject.FindDeep<Image>("Label").color = Color.white;
				} else {
					toggle.gameObject.FindDeep<Image>("Label").color = 0x323232FFu.ToColor();
				}
			}
		}

		private void ShowRegions(List<RegionVO> regionVOs) {
			storyTabs.Each(toggle => toggle.SetActive(true));
			regionDetailView.Hide();
			storiesView.gameObject.SetActive(false);
			regionsView.gameObject.SetActive(true);
			regionsView.Show(regionVOs, scene, ShowStories);
			App.layer.modal.HideLoading();
		}

		private void ShowStories(List<StoryVO> storiesVO, RegionVO regionVO = null) {
			// The tabs stay hidden while a story list is shown and return on ShowRegions.
			storyTabs.Each(toggle => toggle.SetActive(false));
			// The region list passes a region, which opens its detail panel; without one, the
			// panel stays hidden.
			if (regionVO != null) {
				regionDetailView.Init(regionVO, scene.sceneAssets);
				regionDetailView.Show();
				scene.ForceChangeStoryRegionSelect();
			} else {
				regionDetailView.Hide();
				scene.ForceChangeStory();
			}
			regionsView.gameObject.SetActive(false);
			storiesView.gameObject.SetActive(true);
			storiesView.Show(scene, storiesVO);
			App.layer.modal.HideLoading();
		}
	}
}
