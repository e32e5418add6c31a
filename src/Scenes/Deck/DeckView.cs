/*
 * Runs the main deck editing screen. Init picks the selected deck, wires the buttons, dialogs and
 * slot cells, and then draws through SetCurrentDeck. Clearing slots, auto-organizing and switching
 * decks all change the DeckVO objects inside _decksVO in place. Each then redraws through
 * SetCurrentDeck, which fills the slot cells and then the name field and the power view.
 */
using Core;
using Core.VO;
using Scenes.Unit;
using Shared;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Deck
{
	public class DeckView : BaseScript
	{
		#region Variables

		[SerializeField] WebGLNativeInputField deckNameField = null;
		[SerializeField] Button deckChangeButton = null;
		[SerializeField] DeckPowerView topDeckPowerView = null;
		[SerializeField] List<DeckUnitCell> deckUnitCells = new List<DeckUnitCell>();
		[SerializeField] Button autoOrganizeButton = null;
		[SerializeField] Button resetButton = null;
		[SerializeField] RemoveSlotDialog removeSlotDialog = null;
		[SerializeField] AutoOrganizeDialog autoOrganizeDialog = null;
		[SerializeField] GameObject sceneHeaderframe = null;
		[SerializeField] GameObject uiObject = null;

		DeckAssets _deckAssets = null;
		UnitIconAssets _unitIconAssets = null;
		DecksVO _decksVO = null;
		DeckScene _scene = null;
		/// <summary>
		/// This is the index into _decksVO.decks that currentDeck reads. Init sets it to the first
		/// deck whose selected flag is set.
		/// </summary>
		int currentDeckIndex;
		#endregion Variables

		#region Properties
		public DeckVO currentDeck { get { return _decksVO.decks[currentDeckIndex]; } }
		public DecksVO decks { get { return _decksVO; } }
		#endregion Properties

		#region Public
		public void Init(DecksVO decksVO, DeckScene scene)
		{
			_decksVO = decksVO;
			currentDeckIndex = _decksVO.decks.FindIndex(deck => deck.selected );
			_deckAssets = GetComponent<DeckAssets>();
			_unitIconAssets = GetComponent<UnitIconAssets>();
			_scene = scene;
			topDeckPowerView.Init(_decksVO);
			deckChangeButton.SetListener(SwitchDeck);
			resetButton.SetListener(() => { removeSlotDialog.Show(this); });
			autoOrganizeDialog.Init(this);
			autoOrganizeButton.SetListener(() => {
				autoOrganizeDialog.Show();
			});
			// Only the first AppConst.DeckUnitNum cells are set up, and SetCurrentDeck reads the
			// same number of deck_units.
			for (int i = 0; i < AppConst.DeckUnitNum; i++)
				deckUnitCells[i].Init(_scene.sceneAssets, _deckAssets, _unitIconAssets, _scene.OnChangeDeckUnit, _scene.OnChangeSubUnit, _scene.OnChangeWeapon);
			deckNameField.maxLength = 8;
			SetCurrentDeck();
		}

		/// <summary>
		/// Setting an id to 0 empties that part of every slot, because the cells then find no
		/// matching item. Sub unit ids are left as they are.
		/// </summary>
		public void RemoveAllFromSlots(bool unitFlg = true, bool weaponFlg = true)
		{
			foreach(var deckUnitVO in currentDeck.deck_units)
			{
				if (unitFlg)
					deckUnitVO.unit_id = 0;
				if (weaponFlg)
					deckUnitVO.weapon_id = 0;
			}
			SetCurrentDeck();
		}

		/// <summary>
		/// When flg is true, items are ranked by HP, otherwise by power, highest first, because the
		/// key is negated. Only the kinds whose flag is set are reordered.
		/// </summary>
		public void AutoOrganize(bool flg,bool unitFlg,bool weaponFlg,List<bool> attrs)
		{
			var units = _decksVO.units;
			var weapons = _decksVO.weapons;
			// The typed name is saved into the deck first, because the redraw at the end writes
			// currentDeck.name back into the field.
			currentDeck.name = deckName;

			if(flg)
			{
				if (unitFlg)
				{
					units = _decksVO.units.OrderBy(u => -u.total_hp).ToList();
				}
				if (weaponFlg)
					weapons = _decksVO.weapons.OrderBy(w => -w.hp).ToList();
			}
			else
			{
				if (unitFlg)
				{
					units = _decksVO.units.OrderBy(u => -u.total_power).ToList();
				}
				if (weaponFlg)
					weapons = _decksVO.weapons.OrderBy(w => -w.power).ToList();
			}

			if (unitFlg)
			{
				// OrderBy keeps ties in order, so units whose attribute is enabled come first and
				// keep their HP or power order. For example, with only attrs[1] set, Blue 900, Red
				// 800, Red 700 becomes Red 800, Red 700, Blue 900. attrs[0] is not read here.
				var sortedUnits = units
					.OrderBy(u => (attrs[1] && u.attribute_type == AttrType.Red)||(attrs[2] && u.attribute_type == AttrType.Blue) || (attrs[3] && u.attribute_type == AttrType.Green) ? 0 : 1)
					.ToList();
				// Slot i takes the i-th ranked unit, so sortedUnits needs at least as many entries
				// as the deck has slots.
				for (int i = 0; i < currentDeck.deck_units.Count; i++)
				{
					var unitVo = sortedUnits[i];
					currentDeck.deck_units[i].unit_id = unitVo.id;
				}
			}
			if (weaponFlg)
			{
				// Each slot takes the first remaining weapon whose weapon_type matches its unit,
				// or else the first remaining weapon. That weapon is then removed, so no weapon
				// fills two slots, and slots left after the weapons run out get 0. Because
				// weaponFlg also caused the sort above, weapons is a new list here, so Remove does
				// not change _decksVO.weapons.
				for (int i = 0; i < currentDeck.deck_units.Count; i++)
				{
					if (weapons.Count > 0)
					{
						UnitVO unit = units.Find(u => u.id == currentDeck.deck_units[i].unit_id);
						WeaponVO weaponVo = weapons.FirstOrDefault(w => w.weapon_type == unit.weapon_type);
						if (weaponVo == null)
							weaponVo = weapons.First();
						currentDeck.deck_units[i].weapon_id = weaponVo.id;
						weapons.Remove(weaponVo);
					}
					else
						currentDeck.deck_units[i].weapon_id = 0;
				}
			}
			// The redraw runs only after the scene's coroutine finishes loading assets for the
			// decks, with SetCurrentDeck passed as its completion callback.
			StartCoroutine(_scene.LoadCurrentDeckAssets(decks, SetCurrentDeck));
		}
		public void UpdateDeck()
		{
			SetCurrentDeck();
		}
		#endregion Public

		#region Private
		/// <summary>
		/// The scene first saves the current deck with the typed name. Its callback then moves the
		/// selected flag to the next deck in a loop; for example, with 3 decks, index 2 goes to 0.
		/// </summary>
		void SwitchDeck()
		{
			_scene.UpdateDeck(currentDeck, deckName, () =>
			{
				_decksVO.currentDeck.selected = false;
				currentDeckIndex = (currentDeckIndex + 1) % _decksVO.decks.Count;
				_decksVO.decks[currentDeckIndex].selected = true;
				SetCurrentDeck();
			});
		}

		void SetCurrentDeck()
		{
			for (int i = 0; i < AppConst.DeckUnitNum; i++)
			{
				deckUnitCells[i].SetData(currentDeck.deck_units[i], _decksVO);
			}
			UpdateDeckStatus ();
		}

		void UpdateDeckStatus()
		{
			deckNameField.text = currentDeck.name;
			topDeckPowerView.SetDeckPowers(currentDeck);
		}
		#endregion Private
		public string deckName { get { return deckNameField.text; } }

		/// <summary>
		/// Show hides both sceneHeaderframe and uiObject, but Hide restores only sceneHeaderframe.
		/// </summary>
		public void Show()
		{
			SetActive(true);
			sceneHeaderframe.SetActive(false);
			uiObject.SetActive(false);
		}

		public void Hide()
		{
			sceneHeaderframe.SetActive(true);
			SetActive(false);
		}
	}
}
