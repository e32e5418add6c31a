/*
 * Drives the enemy catalog screen: a dropdown of regions of one type, arrows that cycle through
 * it, buttons that switch between main and event regions, a reward panel and a filterable enemy
 * grid. Init wires the controls and must run before SetData, which supplies the enemies. Selecting
 * a region asks the scene to load it, and the loaded region then replaces its dropdown entry and
 * refreshes the reward panel.
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scenes.Catalog {
	public class EnemyCatalogView : BaseScript {
		[SerializeField] CatalogEnemiesView enemiesView;
		[SerializeField] CatalogEnemyRegionRewardView rewardView;
		[SerializeField] Button normalButton;
		[SerializeField] Button eventButton;
		[SerializeField] Dropdown regionList;
		[SerializeField] Button leftButton;
		[SerializeField] Button rightButton;
		[SerializeField] Toggle rewardFilterToggle;

		private CatalogScene scene;
		private List<RegionVO> allRegions;
		private List<RegionVO> showRegions;
		private List<EnemyCatalogDetailVO> catalogEnemies;
		/// <summary>
		/// Maps each dropdown option index to its region. It is rebuilt together with the options,
		/// so index i always matches option i.
		/// </summary>
		private Dictionary<int,RegionVO> dropdownRegions;

		public void Init(CatalogScene scene, List<RegionVO> regions) {
			this.scene = scene;
			allRegions = regions;

			normalButton.SetListener(OnClickNormalButton);
			eventButton.SetListener(OnClickEventButton);
			leftButton.SetListener(OnClickLeftButton);
			rightButton.SetListener(OnClickRightButton);
			rewardView.Init(scene);
			rewardFilterToggle.SetListener(OnClickRewardFilter);
			// When the dropdown value changes, whether by hand or from the arrow buttons, the
			// selected region is reloaded through OnClickDropDownList.
			regionList.onValueChanged.AddListener((a) => {
				OnClickDropDownList();
			});

			ChangeShowButton(true);
			// The screen opens on main-type regions, with the normal button showing.
			UpdateDropDownList(allRegions.Where(vo => vo.isMainRegionType).ToList());
			regionList.value = 0;
		}

		public void SetData(List<EnemyCatalogDetailVO> catalogEnemies, SceneAssets assets, UnityAction<int> callBack) {
			this.catalogEnemies = catalogEnemies;
			enemiesView.Init(catalogEnemies, assets, cell => {
				// Only enemies with a nonzero count open their detail; the others show a notice
				// instead.
				if (cell.enemyVO.num > 0) {
					callBack(cell.enemyVO.code);
				} else {
					App.layer.modal.ShowNoticeMessage("まだ討伐していません");
				}
			}, OnInitCell);
			// Applies the current toggle state, which also fills the list for the first time.
			OnClickRewardFilter(rewardFilterToggle.isOn);
		}

		private void OnInitCell(CatalogUnitCellView cellView) {
			if (cellView.enemyVO.num > 0) {
				cellView.Activate(true);
			} else {
				cellView.HideDefeatStatus();
				cellView.Activate(false);
			}
		}

		private void ChangeShowButton(bool activate) {
			normalButton.SetActive(activate);
			eventButton.SetActive(!activate);
		}

		private void OnClickNormalButton() {
			// The normal button hides itself, reveals the event button and switches to event-type
			// regions; if there are none, the enemy list is hidden.
			ChangeShowButton(false);
			var regs = allRegions.Where(vo => vo.isEventRegionType).ToList();
			UpdateDropDownList(regs);
			if (regs.Count > 0) {
				enemiesView.SetActive(true);
				// Selecting index 0 and then loading it explicitly covers the case where the value
				// was already 0, since no change event would fire.
				regionList.value = 0;
				UpdateCatalogList(regionList.value);
			} else {
				enemiesView.SetActive(false);
			}
		}

		private void OnClickEventButton() {
			ChangeShowButton(true);
			var regs = allRegions.Where(vo => vo.isMainRegionType).ToList();
			UpdateDropDownList(regs);
			if (regs.Count > 0) {
				enemiesView.SetActive(true);
				regionList.value = 0;
				UpdateCatalogList(regionList.value);
			} else {
				enemiesView.SetActive(false);
			}
		}

		private void OnClickDropDownList() {
			scene.criSource.Play(7);
			UpdateCatalogList(regionList.value);
		}

		public void UpdateRegionRewardView(RegionVO vo) {
			rewardView.SetRegionVO(vo);
		}

		public void UpdateCatalogEnemies() {
			UpdateCatalogList(regionList.value);
		}

		private void UpdateCatalogList(int value) {
			var regionVO = dropdownRegions[value];
			if (regionVO == null) return;
			// The callback stores the freshly loaded region under the same index and reselects it,
			// so the dropdown label matches the new data.
			scene.LoadRegionEnemies(regionVO, vo => {
				dropdownRegions[value] = vo;
				regionList.value = value;
				regionList.RefreshShownValue();
				rewardView.SetRegionVO(vo);
				enemiesView.SetContentHeight(vo.show_reward);
			});
		}

		private void UpdateDropDownList(List<RegionVO> regions) {
			regionList.ClearOptions();
			dropdownRegions = new Dictionary<int, RegionVO>();
			showRegions = regions;
			for (int i = 0; i < showRegions.Count; i++) {
				regionList.options.Add(new Dropdown.OptionData {
					text = showRegions[i].name,
				});
				dropdownRegions.Add(i, showRegions[i]);
			}
			regionList.RefreshShownValue();
		}

		private void OnClickLeftButton() {
			if (showRegions.Count <= 0) return;
			// The arrows wrap around: pressing left on the first region goes to the last, so index
			// 0 of 5 becomes 4.
			if (regionList.value == 0) {
				regionList.value = showRegions.Count - 1;
			} else {
				regionList.value--;
			}
			regionList.RefreshShownValue();
		}

		private void OnClickRightButton() {
			if (showRegions.Count <= 0) return;
			if (regionList.value == showRegions.Count - 1) {
				regionList.value = 0;
			} else {
				regionList.value++;
			}
			regionList.RefreshShownValue();
		}

		private void OnClickRewardFilter(bool check) {
			List<EnemyCatalogDetailVO> narrowedCatalogEnemies = catalogEnemies;
			if (check) {
				// With the filter on, only enemies whose status is Achieve are listed; turning it
				// off restores the full list.
				narrowedCatalogEnemies = catalogEnemies.Where(vo => vo.status == CatalogEnemyRewardStatus.Achieve).ToList();
			}
			enemiesView.listParentView.UpdateEnemyVOs(narrowedCatalogEnemies);
			enemiesView.UpdateList();
		}
	}
}
