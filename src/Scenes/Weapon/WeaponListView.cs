/*
 * Manages the weapon grid and one selected weapon and cell. List conditions for filter, sort and
 * order live in App.core.weaponCombineSourceListConditionInfo, and each dialog writes its result
 * there and calls UpdateList to redraw through the WeaponListParentView on the same object.
 * OnInitCell styles each cell from the scene's selection and state, and OnFiltered keeps the
 * scene's selected weapons in the list whatever the filter. Init sets scene and the grid
 * callbacks, so it must run before the list is shown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Scenes.Weapon {
	public class WeaponListView : BaseScript {
		[SerializeField] Button filterButton;
		[SerializeField] Button sortButton;
		[SerializeField] Image sortButtonLabel;
		[SerializeField] WeaponListOrderView listOrderView;
		[SerializeField] WeaponListFilterDialogView listFilterDialogView;
		[SerializeField] WeaponListSortDialogView listSortDialogView;
		[SerializeField] Text weaponNumText;

		const int ColNum = 7;

		[HideInInspector]
		public WeaponVO selectedWeaponVO;

		WeaponScene scene;
		/// <summary>
		/// Looked up with GetComponent on every access, so the grid component sits on this same
		/// GameObject.
		/// </summary>
		WeaponListParentView listParentView { get { return GetComponent<WeaponListParentView>(); } }
		WeaponCellView selectedWeaponCellView;
		static Func<WeaponVO, int> weaponIdSelector;


		public void Init(WeaponsResVO vo, WeaponScene scene, SceneAssets assets) {
			this.scene = scene;

			UpdateNum(vo.weapons.Count, vo.max_weapon_num);

			// Conditions are created only when none exist yet, defaulting to level sort, so
			// choices made earlier survive a later Init.
			if (App.core.weaponCombineSourceListConditionInfo == null) {
				WeaponListConditionInfo conditions = new WeaponListConditionInfo();
				conditions.sortType = SortType.Level;
				App.core.weaponCombineSourceListConditionInfo = conditions;
			}

			listFilterDialogView.Init(OnSelectWeaponFilter, App.core.weaponCombineSourceListConditionInfo);
			filterButton.SetListener(listFilterDialogView.Show);

			listSortDialogView.Init(OnSelectWeaponSort, App.core.weaponCombineSourceListConditionInfo);
			sortButton.SetListener(listSortDialogView.Show);
			UpdateSortButtonLabel();

			listOrderView.Init(OnSelectWeaponOrder, App.core.weaponCombineSourceListConditionInfo);

			selectedWeaponCellView = null;
			selectedWeaponVO = null;

			listParentView.Init(vo.weapons, ColNum, assets);
			listParentView.onInit = OnInitCell;
			listParentView.onClick = OnClickListCell;
			listParentView.onLongTap = OnLongTapListCell;
			listParentView.onfiltered = OnFiltered;
		}


		/// <summary>
		/// Copies the locked flag onto every list entry with the same id, refreshes the lock icon
		/// on the selected cell, then reassigns the list so selectedWeaponVO points at the current
		/// instance.
		/// </summary>
		public void UpdateToggleLockWeaponVO(WeaponVO weaponVO) {
			List<WeaponVO> weaponVOs = listParentView.weaponVOs;
			foreach (WeaponVO vo in weaponVOs) {
				if (weaponVO.id == vo.id) {
					vo.locked = weaponVO.locked;
				}
			}
			if (selectedWeaponCellView != null) {
				if (weaponVO.locked) {
					selectedWeaponCellView.ShowLocked();
				} else {
					selectedWeaponCellView.HideLocked();
				}
			}
			UpdateWeaponVOs(weaponVOs);
		}


		public void UpdateNum(int weaponNum, int maxWeaponNum) {
			// At or over capacity the count turns red, e.g. 100 of 100 shows a red 100.
			if (weaponNum >= maxWeaponNum) {
				weaponNumText.text = string.Format("<color=red>{0}</color>/{1}", weaponNum, maxWeaponNum);
			} else {
				weaponNumText.text = string.Format("{0}/{1}", weaponNum, maxWeaponNum);
			}
		}

		
		public void UpdateWeaponVOs(List<WeaponVO> weaponVOs) {
			listParentView.weaponVOs = weaponVOs;
			UpdateSourceWeaponVO(weaponVOs);
		}


		/// <summary>
		/// Swaps the selection for the entry with the same id in the new list so later reads see
		/// fresh data; when nothing matches, the old object is kept.
		/// </summary>
		void UpdateSourceWeaponVO(List<WeaponVO> weaponVOs) {
			if (selectedWeaponVO == null) return;
			foreach (WeaponVO vo in weaponVOs) {
				if (selectedWeaponVO.id == vo.id) {
					selectedWeaponVO = vo;
					break;
				}
			}
		}

		public void UnSelect() {
			selectedWeaponCellView = null;
			selectedWeaponVO = null;
		}


		public void UpdateList() {
			List<int> deckIds = new List<int>();
			if (selectedWeaponVO != null) {
				deckIds.Add(selectedWeaponVO.id);
			}
			listParentView.heightAtIndex = 190f;
			listParentView.Show(App.core.weaponCombineSourceListConditionInfo, false, 0, true);
			// If the redraw no longer shows the selected weapon, for example because a filter
			// removed it, the selection is dropped.
			if (selectedWeaponVO != null && !listParentView.IsDisplay(selectedWeaponVO)) {
				selectedWeaponCellView = null;
				selectedWeaponVO = null;
			}
		}


		void OnInitCell(WeaponCellView cellView) {
			// combine or enhance and has include weapon to scene then is active
			if (scene.selectedWeapons.Any(vo => vo.id == cellView.weaponVO.id)) {
				cellView.Focus();
			} else {
				cellView.UnFocus();
			}

			if (cellView.weaponVO.locked) {
				cellView.ShowLocked();
			} else {
				cellView.HideLocked();
			}

			if (cellView.weaponVO.enhance_rank > 0) {
				cellView.ShowEnhanceRank();
			} else {
				cellView.HideEnhanceRank();
			}

			if (cellView.weaponVO.in_deck) {
				cellView.ShowEquiped();
			} else {
				cellView.HideEquiped();
			}

			// In exchange state each selected cell shows its one-based place in
			// scene.selectedWeapons (the third pick shows 3), and locked, deck-equipped or
			// non-exchangeable cells are made inactive; in every other state all cells are active
			// with no number.
			if (scene.stateType == WeaponScene.StateType.Exchange) {
				WeaponVO exchangeWeaponVO = scene.selectedWeapons.FirstOrDefault(vo => vo.id == cellView.weaponVO.id);
				if (exchangeWeaponVO != null) {
					cellView.ShowSelectedNumber(scene.selectedWeapons.IndexOf(exchangeWeaponVO) + 1);
				} else {
					cellView.HideSelectedNumber();
				}
				if (cellView.weaponVO.locked || cellView.weaponVO.in_deck || !scene.IsExchangeable(cellView.weaponVO)) {
					cellView.Activate(false);
				} else {
					cellView.Activate(true);
				}
			} else {
				cellView.Activate(true);
				cellView.HideSelectedNumber();
			}
		}


		void OnClickListCell(WeaponCellView cellView) {
			selectedWeaponCellView = cellView;
			selectedWeaponVO = cellView.weaponVO;
			// The scene handles the click first, then the grid is redrawn so focus and numbers
			// reflect the scene's updated selection.
			scene.OnClickWeaponCell(cellView);
			UpdateList();
		}


		void OnLongTapListCell(WeaponCellView cellView) {
		}


		void UpdateSortButtonLabel() {
			sortButtonLabel.sprite = listSortDialogView.sortButtonLabels.GetLabelAsset(App.core.weaponCombineSourceListConditionInfo.sortType);
			// Resizes the image to match whichever label sprite was just picked.
			sortButtonLabel.SetNativeSize();
		}


		void OnSelectWeaponFilter(WeaponListConditionInfo conditionInfo) {
			App.core.weaponCombineSourceListConditionInfo = conditionInfo;
			UpdateList();
		}


		void OnSelectWeaponSort(WeaponListConditionInfo conditionInfo) {
			// A null result is only logged, leaving conditions and list untouched; the filter and
			// order handlers make no such check.
			if (conditionInfo != null)
			{
				App.core.weaponCombineSourceListConditionInfo = conditionInfo;
				UpdateSortButtonLabel();
				UpdateList();
			}
			else
			{
				Debug.Log(conditionInfo);
				Debug.Log("ConditionInfo is null");
			}
		}


		void OnSelectWeaponOrder(WeaponListConditionInfo conditionInfo) {
			App.core.weaponCombineSourceListConditionInfo = conditionInfo;
			UpdateList();
		}


		/// <summary>
		/// Works on a copy of the filtered list and appends, in selection order, each
		/// scene-selected weapon the filter dropped, taken from the full list; ids absent from the
		/// full list are skipped. E.g. filtered [A, B] with selections [C, A] gives [A, B, C].
		/// </summary>
		List<WeaponVO> OnFiltered(List<WeaponVO> filteredWeaponVOs) {
			var resultWeaponVOs = filteredWeaponVOs.ToList();
			foreach (int selectedWeaponId in scene.selectedWeapons.Select(w => w.id)) {
				if (!resultWeaponVOs.Any(w => w.id == selectedWeaponId)) {
					var selectedWeapon = listParentView.weaponVOs.FirstOrDefault(w => w.id == selectedWeaponId);
					if (selectedWeapon != null) {
						resultWeaponVOs.Add(selectedWeapon);
					}
				}
			}
			return resultWeaponVOs;
		}
	}
}
