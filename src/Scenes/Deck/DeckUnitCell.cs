/*
 * Draws one deck slot as three sub-cells: main unit, sub unit and weapon, each looked up by id in
 * the shared DecksVO. Init must run first, because it stores the asset sources and the scene
 * callbacks that SetData uses. SetData rebinds the three buttons and then fills each sub-cell, or
 * hides it when no item has the slot's id. Each button reports the slot and its item to the scene,
 * which handles the change.
 */
using Core;
using Core.VO;
using Scenes.Unit;
using Shared;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Scenes.Deck
{
	public class DeckUnitCell : BaseScript
	{
		#region Variables
		[SerializeField] Button unitButton = null;
		[SerializeField] GameObject unitCell = null;
		[SerializeField] Image unitIcon = null;
		[SerializeField] Image unitFrame = null;
		[SerializeField] Image unitBg = null;
		[SerializeField] Image unitStatusBg = null;
		[SerializeField] Text unitName = null;
		[SerializeField] Number unitPower = null;
		[SerializeField] Number unitHp = null;
		[SerializeField] Image unitWeaponAttr = null;
		[SerializeField] List<GameObject> rarities = new List<GameObject>();
		[SerializeField] Number unitLevel = null;
		[SerializeField] Button subUnitButton = null;
		[SerializeField] GameObject subUnitCell = null;
		[SerializeField] Image subUnitIcon = null;
		[SerializeField] Image subUnitFrame = null;
		[SerializeField] Image subUnitBg = null;
		[SerializeField] Number subUnitLevel = null;
		[SerializeField] Button weaponButton = null;
		[SerializeField] GameObject weaponCell = null;
		[SerializeField] Image weaponIcon = null;
		[SerializeField] Image weaponFrame = null;
		[SerializeField] Image weaponBg = null;
		[SerializeField] Number weaponLevel = null;

		SceneAssets _sceneAssets = null;
		DeckAssets _deckAssets = null;
		UnitIconAssets _unitIconAssets = null;

		System.Action<DeckUnitVO, UnitVO> onChangeDeckUnit = null;
		System.Action<DeckUnitVO, UnitVO> onChangeSubUnit = null;
		System.Action<DeckUnitVO, WeaponVO> onChangeWeapon = null;
		#endregion Variables

		#region Public
		public void Init(SceneAssets sceneAssets, DeckAssets deckAssets, UnitIconAssets unitIconAssets, System.Action<DeckUnitVO, UnitVO> onChangeDeckUnit, System.Action<DeckUnitVO, UnitVO> onChangeSubUnit, System.Action<DeckUnitVO, WeaponVO> onChangeWeapon)
		{
			_sceneAssets = sceneAssets;
			_deckAssets = deckAssets;
			_unitIconAssets = unitIconAssets;
			this.onChangeDeckUnit = onChangeDeckUnit;
			this.onChangeSubUnit = onChangeSubUnit;
			this.onChangeWeapon = onChangeWeapon;
		}

		public void SetData(DeckUnitVO vo, DecksVO decks)
		{
			// FirstOrDefault gives null when no item has the id, for example an id of 0 after the
			// slot is cleared, and the matching cell below is then hidden.
			UnitVO unit = decks.units.FirstOrDefault(u => u.id == vo.unit_id);
			UnitVO subUnit = decks.units.FirstOrDefault(u => u.id == vo.sub_unit_id);
			WeaponVO weapon = decks.weapons.FirstOrDefault(w => w.id == vo.weapon_id);


			// The buttons are bound before the null checks, so tapping an empty sub-cell still
			// calls the handler, with the slot and a null item.
			unitButton.SetListener(() => { if (onChangeDeckUnit != null) onChangeDeckUnit(vo, unit); });
			subUnitButton.SetListener(() => { if (onChangeSubUnit != null) onChangeSubUnit(vo, subUnit); });
			weaponButton.SetListener(() => { if (onChangeWeapon != null) onChangeWeapon(vo, weapon); });

			if (unit == null)
				unitCell.SetActive(false);
			else
			{
				unitIcon.sprite = _sceneAssets.Find<Sprite>(unit.face_icon_path);
				unitFrame.sprite = _deckAssets.GetFrame(unit.rarity_type);
				unitBg.sprite = _deckAssets.GetBg (unit.rarity_type);
				unitStatusBg.sprite = _deckAssets.GetStatusBg (unit.rarity_type);

				// Shows the first (int)rarity_type star objects and hides the rest; for example, a
				// value of 3 with five objects turns on indices 0 to 2 and turns off 3 and 4.
				for (int i = 0; i < rarities.Count(); i++)
					rarities[i].SetActive(i < (int)unit.rarity_type);
				unitWeaponAttr.sprite = _unitIconAssets.GetWeaponAttrIcon(unit.attribute_type, unit.weapon_type);

				unitName.text = unit.name;




				// The shown power and HP add the sub unit and the weapon to the main unit when
				// they exist, for example 1200 + 300 + 150 = 1650 power. This runs only when a
				// main unit exists, so the sub unit and weapon do not add to any total when there
				// is no main unit.
				int power = unit.total_power;
				int hp = unit.total_hp;
				if(subUnit!=null)
				{
					power += subUnit.total_power;
					hp += subUnit.total_hp;
				}
				if(weapon!=null)
				{
					power += weapon.power;
					hp += weapon.hp;
				}
				unitPower.SetNum(power, uint.MaxValue, 0);
				unitHp.SetNum(hp, uint.MaxValue, 0);
				unitLevel.SetNum(unit.level, uint.MaxValue, 0);
				unitCell.SetActive(true);
			}


			// The sub unit cell is handled apart from the main unit, so it can be shown while the
			// main unit cell is hidden.
			if (subUnit == null)
				subUnitCell.SetActive(false);
			else
			{
				subUnitIcon.sprite = _sceneAssets.Find<Sprite>(subUnit.face_icon_path);
				subUnitFrame.sprite = _deckAssets.GetSubFrame(subUnit.rarity_type);
				subUnitBg.sprite = _deckAssets.GetBg(subUnit.rarity_type);

				subUnitLevel.SetNum(subUnit.level, uint.MaxValue, 0);
				subUnitCell.SetActive(true);
			}

			if (weapon == null)
				weaponCell.SetActive(false);
			else
			{
				weaponIcon.sprite = _sceneAssets.Find<Sprite>(weapon.icon_path);
				// The weapon's rarity_type is cast to RarityType so the same lookup kind as units
				// can pick its frame and background.
				weaponFrame.sprite = _deckAssets.GetWeaponFrame ((RarityType)weapon.rarity_type);
				weaponBg.sprite = _deckAssets.GetWeaponBg((RarityType)weapon.rarity_type);
				weaponLevel.SetNum(weapon.level, uint.MaxValue, 0);
				weaponCell.SetActive(true);
			}
		}
		#endregion Public
	}
}
