/*
 * Runs the weapon picker for one deck slot. Init runs once with the scene, and Show runs each time
 * a slot's weapon is opened. Show rebinds the list callbacks and loads the filter, sort and order
 * kept on App.core, then draws the list, the current weapon in beforePanel and the deck power.
 * Tapping a cell focuses it and previews it in afterPanel and the power view. OnDecide writes the
 * choice into the slot, and GoBackToDeckView closes the picker with an animation and redraws the
 * deck.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Shared;
using Core;
using Core.VO;
using Scenes.Weapon;
using System;
using System.Collections;
using System.Linq;

namespace Scenes.Deck
{
	public class DeckWeaponSelector : MonoBehaviour
	{
		#region Variables
		[SerializeField] WeaponListParentView weaponView = null;
		[SerializeField] DeckWeaponPanel beforePanel = null;
		[SerializeField] DeckWeaponPanel afterPanel = null;
		[SerializeField] Button decideButton = null;

		[SerializeField] Button filterButton = null;
		[SerializeField] Button sortButton = null;

		[SerializeField] Image sortButtonLabel = null;

		[SerializeField] WeaponListOrderView listOrderView = null;
		[SerializeField] WeaponListFilterDialogView listFilterDialogView = null;
		[SerializeField] WeaponListSortDialogView listSortDialogView = null;

		protected SceneAssets _sceneAssets = null;
		protected DeckScene _deckScene = null;
		protected DeckView _deckView = null;
		protected DeckPowerView deckPowerView;
		WeaponVO weaponVO;
		WeaponCellView selectedCellView;

		System.Action _onClickCell = null;

		int _selectedId;			// 選ばれた武器のid
		#endregion Variables

		#region Public
		public void Init(DeckScene scene, DecksVO vo, DeckPowerView deckPowerView, System.Action onClickCell)
		{
			_sceneAssets = scene.sceneAssets;
			_deckView = scene.deckView;
			_deckScene = scene;
			_onClickCell = onClickCell;
			this.deckPowerView = deckPowerView;

			weaponView.Init(vo.weapons, 5, _sceneAssets);
			weaponView.SetCurrentDeckVO(vo.currentDeck);

			beforePanel.Init(_sceneAssets);
			afterPanel.Init(_sceneAssets);
		}

		public void Show(DeckUnitVO vo, UnitVO unitVO, WeaponVO weaponVO, DeckVO currentDeck)
		{
			selectedCellView = null;
			// _selectedId is the slot's current weapon id, or 0 for an empty slot, matching the 0
			// used for cleared slots.
			_selectedId = (weaponVO == null) ? 0 : weaponVO.id;

			this.weaponVO = weaponVO;

			weaponView.SetCurrentDeckVO(currentDeck);
			weaponView.onClick = (cellView) => { OnClick(cellView, vo, currentDeck); };
			// Each ordered list has the slot's current weapon moved to the front; for example, [7,
			// 3, 9] with _selectedId 9 becomes [9, 7, 3].
			weaponView.onOrdered = (vos) => {
				var selectedVO = vos.FirstOrDefault(w => w.id == _selectedId);
				if(selectedVO!=null)
				{
					vos.Remove(selectedVO);
					vos.Insert(0, selectedVO);
				}
				return vos;
			}; 
			weaponView.onInit = (cellView) => {
				ShowInDeckFlg(cellView, weaponVO, currentDeck);
				if (cellView.weaponVO.locked)
					cellView.ShowLocked(true);
				else
					cellView.HideLocked();
				// The cell for the slot's current weapon is set up with false and a label, and
				// every other cell with true and an empty label.
				if(_selectedId == cellView.weaponVO.id)
					cellView.Activate(false,"外す");
				else
					cellView.Activate(true, string.Empty);
				};
			decideButton.SetListener(() => OnDecide(vo, currentDeck));
			//set filter

			if(App.core.deckEditWeaponListConditionInfo == null)
			{
				WeaponListConditionInfo info = new WeaponListConditionInfo();
				info.sortType = Scenes.Weapon.SortType.Level;
				App.core.deckEditWeaponListConditionInfo = info;
			}
			listFilterDialogView.Init(OnSelectWeaponFilter, App.core.deckEditWeaponListConditionInfo);
			filterButton.SetListener(listFilterDialogView.Show);

			listSortDialogView.Init(OnSelectWeaponSort, App.core.deckEditWeaponListConditionInfo);
			sortButton.SetListener(listSortDialogView.Show);
			UpdateSortButtonLabel();

			listOrderView.Init(OnSelectWeaponOrder, App.core.deckEditWeaponListConditionInfo);
			//set weapon list

			weaponView.Show(App.core.deckEditWeaponListConditionInfo, true, _selectedId, false);
			//set before panel  
			SetBeforePanel(weaponVO);
			// show power
			deckPowerView.SetDeckPowers(currentDeck);
			deckPowerView.Show();

			afterPanel.SetEmpty();

		}
		void UpdateSortButtonLabel()
		{
			sortButtonLabel.sprite = listSortDialogView.sortButtonLabels.GetLabelAsset(App.core.deckEditWeaponListConditionInfo.sortType);
			sortButtonLabel.SetNativeSize();
		}

		void OnSelectWeaponFilter(WeaponListConditionInfo conditionInfo)
		{
			// The filter, sort and order callbacks save to the deck-edit info that Show loads.
			App.core.deckEditWeaponListConditionInfo = conditionInfo;
			UpdateList();
		}
		void OnSelectWeaponSort(WeaponListConditionInfo conditionInfo)
		{
			App.core.deckEditWeaponListConditionInfo = conditionInfo;
			UpdateSortButtonLabel();
			UpdateList();
		}
		void OnSelectWeaponOrder(WeaponListConditionInfo conditionInfo)
		{
			App.core.deckEditWeaponListConditionInfo = conditionInfo;
			UpdateList();
		}

		void UpdateList()
		{
			weaponView.Show(App.core.deckEditWeaponListConditionInfo, false, _selectedId, false);
		}

		#endregion Public

		#region Private
		void SetBeforePanel(WeaponVO weaponVO)
		{
			if (weaponVO == null)
			{
				beforePanel.SetEmpty();
				return;
			}
			beforePanel.SetData(weaponVO);
		}

		/// <summary>
		/// A cell is marked as equipped when any slot in the current deck holds its weapon id, not
		/// only the slot being edited.
		/// </summary>
		void ShowInDeckFlg(WeaponCellView weaponCellView, WeaponVO weaponVO, DeckVO currentDeck)
		{


			weaponCellView.UnFocus();

			bool flg = currentDeck.deck_units.Any(u => u.weapon_id == weaponCellView.weaponVO.id);
			if(flg)
				weaponCellView.ShowEquiped();
			else
				weaponCellView.HideEquiped();
		}

		void OnClick(WeaponCellView cellView, DeckUnitVO deckUnitVO, DeckVO currentDeck)
		{
			if (_onClickCell != null)
				_onClickCell();

			// Tapping the slot's own weapon removes it from the deck at once and closes the
			// picker, without waiting for decide.
			if(cellView.weaponVO.id == deckUnitVO.weapon_id)
			{
				currentDeck.RemoveWeaponById(deckUnitVO.weapon_id);
				GoBackToDeckView(true);
				return;
			}

			if(selectedCellView!=null)
				selectedCellView.UnFocus();
			// Tapping the focused cell again clears the selection, empties afterPanel and drops
			// the power preview.
			if (selectedCellView != null && selectedCellView.weaponVO.id == cellView.weaponVO.id)
			{
				selectedCellView = null;
				afterPanel.SetEmpty();
				deckPowerView.ResetTmps();
			}
			else
			{
				cellView.Focus();
				selectedCellView = cellView;
				afterPanel.SetData(cellView.weaponVO);
				// The preview compares the slot's current weapon, which may be null, with the
				// tapped one.
				deckPowerView.SetTmpWeapon(weaponVO, cellView.weaponVO);
			}
		}

		public void OnDecide(DeckUnitVO deckUnitVO, DeckVO currentDeck)
		{
			//selected
			if (selectedCellView != null)
			{
				// If the chosen weapon is in another slot, that slot is cleared first, so one
				// weapon stays in at most one slot.
				var weaponEquipedDeckUnitVO = currentDeck.deck_units.FirstOrDefault(u => u.weapon_id == selectedCellView.weaponVO.id);
				if(weaponEquipedDeckUnitVO!=null)
				{
					weaponEquipedDeckUnitVO.weapon_id = 0;
				}
				deckUnitVO.weapon_id = selectedCellView.weaponVO.id;
				GoBackToDeckView(true);
				return;
			}
			// not selected
			GoBackToDeckView(false);
		}

		/// <summary>
		/// The close animation runs in a coroutine, so the deck view is shown at once and does not
		/// wait for it to end.
		/// </summary>
		public void GoBackToDeckView(bool updateDeckView = false)
		{
			Hide();
			if (updateDeckView)
				_deckView.UpdateDeck();
			_deckView.Show();
			_deckScene.ShowDeckHeader();
		}

		public void Hide()
		{
			deckPowerView.Hide();
			StartCoroutine(StartHide());
		}

		IEnumerator StartHide()
		{
			Animator animator = GetComponent<Animator>();
			animator.Play("WeaponSelectorEnd", 0);
			// This waits one frame so that Play has taken effect before waiting on the animator;
			// the object is turned off only after that wait.
			yield return null;
			yield return new WaitForAnimation(animator, 0, 1);
			gameObject.SetActive(false);
		}

		#endregion Private
	}
}
