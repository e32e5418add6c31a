/*
 * Works out a deck's hp and attack from its main units, sub-units and weapons, caches the two
 * totals, and shows hp, attack and their sum in three ComparedNumber displays. Init must run first
 * to supply the unit and weapon lists that ids are looked up in, and SetDeckPowers then fixes the
 * cached totals. The SetTmp methods preview swapping one piece by removing the old piece's share
 * and adding the new one, without touching the cache. ResetTmps shows the cached totals again.
 */
using UnityEngine;
using System.Linq;
using Core.VO;
using Core;

namespace Scenes.Deck
{
	public class DeckPowerView : BaseScript
	{
		[SerializeField]
		private ComparedNumber deckTotalPower;

		[SerializeField]
		private ComparedNumber deckPower;

		[SerializeField]
		private ComparedNumber deckHp;

		private DecksVO _decksVO;

		private DeckVO _deckVO;

		/// <summary>
		/// Hold the committed totals from the last SetDeckPowers call, which every preview starts
		/// from.
		/// </summary>
		private int cachedAttack;
		private int cachedHp;

		public void Init(DecksVO decksVO)
		{
			_decksVO = decksVO;
		}

		public void SetDeckPowers(DeckVO deck)
		{
			_deckVO = deck;

			var unit_ids = deck.deck_units.Select(u => u.unit_id);
			var sub_unit_ids = deck.deck_units.Select(u => u.sub_unit_id);
			var weapon_ids = deck.deck_units.Select(u => u.weapon_id);

			// Each id takes its first match in the lists given to Init, and an id with no match
			// becomes null. Nulls are filtered out before summing, so they add 0.
			var units = unit_ids.Select(unit_id => _decksVO.units.FirstOrDefault(u => u.id == unit_id)).ToList();
			var subUnits = sub_unit_ids.Select(unit_id => _decksVO.units.FirstOrDefault(u => u.id == unit_id)).ToList();
			var weapons = weapon_ids.Select(weapon_id => _decksVO.weapons.FirstOrDefault(w => w.id == weapon_id)).ToList();

			var hpFromUnit = units.Where(u => u != null).Sum(u => u.total_hp);
			// A sub-unit adds one tenth of its stat, cut down to an int: total_hp 257 gives 25.7f,
			// which becomes 25.
			var hpFromSubUnit = subUnits.Where(u => u != null).Sum(u => (int)(u.total_hp / 10f));
			var hpFromWeapon = weapons.Where(w => w != null).Sum(w => w.hp);

			var athkFromUnit = units.Where(u => u != null).Sum(u => u.total_power);
			var athkFromSubUnit = subUnits.Where(u => u != null).Sum(u => (int)(u.total_power / 10f));
			var athkFromWeapon = weapons.Where(w => w != null).Sum(w => w.power);

			cachedHp = hpFromUnit + hpFromSubUnit + hpFromWeapon;
			cachedAttack = athkFromUnit + athkFromSubUnit + athkFromWeapon;

			// Each display gets the committed value through both Init and SetNum, while the
			// preview methods below call only SetNum.
			deckHp.Init(cachedHp);
			deckHp.SetNum(cachedHp);

			deckPower.Init(cachedAttack);
			deckPower.SetNum(cachedAttack);

			deckTotalPower.Init(cachedHp + cachedAttack);
			deckTotalPower.SetNum(cachedHp + cachedAttack);
		}

		public void SetTmpUnit(UnitVO beforeUnit, UnitVO afterUnit)
		{
			var cHp = cachedHp;
			var cAttack = cachedAttack;

			// The swap is applied only when afterUnit is null (a removal) or is not yet a main
			// unit of this deck. Otherwise the cached totals are shown as they are. Example:
			// cachedHp 1000, beforeUnit hp 300 and afterUnit hp 250 give 950.
			if (afterUnit == null || !_deckVO.deck_units.Any(du => du.unit_id == afterUnit.id)){
				cHp = (cachedHp - (beforeUnit == null ? 0 : beforeUnit.total_hp)) + (afterUnit == null ? 0 : afterUnit.total_hp);
				cAttack = (cachedAttack - (beforeUnit == null ? 0 : beforeUnit.total_power)) + (afterUnit == null ? 0 : afterUnit.total_power);
			}

			deckHp.SetNum(cHp);
			deckPower.SetNum(cAttack);

			deckTotalPower.SetNum(cHp + cAttack);
		}

		public void SetTmpSubUnit(UnitVO beforeUnit, UnitVO afterUnit)
		{
			var cHp = cachedHp;
			var cAttack = cachedAttack;

			// Uses the same gate, checked against sub-unit ids, and the same one-tenth truncation
			// as SetDeckPowers, so a preview matches the deck's later totals.
			if (afterUnit == null || !_deckVO.deck_units.Any(du => du.sub_unit_id == afterUnit.id)){
				cHp =  (cachedHp - (beforeUnit == null ? 0 : (int)(beforeUnit.total_hp / 10f))) + (afterUnit == null ? 0 : (int)(afterUnit.total_hp / 10f));
				cAttack = (cachedAttack - (beforeUnit == null ? 0 : (int)(beforeUnit.total_power / 10f))) + (afterUnit == null ? 0 : (int)(afterUnit.total_power / 10f));
			}

			deckHp.SetNum(cHp);
			deckPower.SetNum(cAttack);

			deckTotalPower.SetNum(cHp + cAttack);
		}

		public void SetTmpWeapon(WeaponVO beforeWeapon, WeaponVO afterWeapon)
		{
			var cHp = cachedHp;
			var cAttack = cachedAttack;

			if (afterWeapon == null || !_deckVO.deck_units.Any(du => du.weapon_id == afterWeapon.id)){
				UnityEngine.Debug.Log(cHp);
				UnityEngine.Debug.Log(cAttack);
				UnityEngine.Debug.Log((beforeWeapon == null ? 0 : beforeWeapon.hp));
				UnityEngine.Debug.Log((beforeWeapon == null ? 0 : beforeWeapon.power));
				UnityEngine.Debug.Log((afterWeapon == null ? 0 : afterWeapon.hp));
				UnityEngine.Debug.Log((afterWeapon == null ? 0 : afterWeapon.power));

				// Weapons add their hp and power at full value.
				cHp = (cachedHp - (beforeWeapon == null ? 0 : beforeWeapon.hp)) + (afterWeapon == null ? 0 : afterWeapon.hp);
				cAttack = (cachedAttack - (beforeWeapon == null ? 0 : beforeWeapon.power)) + (afterWeapon == null ? 0 : afterWeapon.power);
			}

			deckHp.SetNum(cHp);
			deckPower.SetNum(cAttack);

			deckTotalPower.SetNum(cHp + cAttack);
		}

		/// <summary>
		/// Shows the committed totals again after a preview.
		/// </summary>
		public void ResetTmps()
		{
			deckHp.SetNum(cachedHp);
			deckPower.SetNum(cachedAttack);

			deckTotalPower.SetNum(cachedHp + cachedAttack);
		}

		/// <summary>
		/// Returns pink for a rise when afterVal is larger, sky blue for a drop, and white when the
		/// values are equal.
		/// </summary>
		public uint GetColor(int beforeVal, int afterVal)
		{
			if (beforeVal < afterVal)
			{
				return AppConst.ColorPink;
			}
			else if (beforeVal > afterVal)
			{
				return AppConst.ColorSkyBlue;
			}
			return AppConst.ColorWhite;
		}

		/// <summary>
		/// Visibility goes through SetActive, inherited from BaseScript.
		/// </summary>
		public void Show()
		{
			SetActive(true);
		}

		public void Hide()
		{
			SetActive(false);
		}
	}
}
