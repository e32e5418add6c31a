/*
 * Bundles units, weapons and all decks, and resolves the selected deck's commanders into UnitVO
 * objects by id.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
    [System.Serializable]
    public class DecksVO : BaseVO
    {
        public List<UnitVO> units;
        public List<WeaponVO> weapons;
        public List<DeckVO> decks;

        public DeckVO currentDeck => decks.FirstOrDefault(d => d.selected);
        /// <summary>
        /// Slots whose unit_id matches no unit are dropped, so the list can be shorter than
        /// deck_units; currentDeck is null when no deck is selected.
        /// </summary>
        public List<UnitVO> curDeckUnits => currentDeck.deck_units.Select(du => units.FirstOrDefault(u => u.id == du.unit_id)).Where(u => u != null).ToList();

        public UnitVO FindUnit(int unit_id)
        {
            return units.FirstOrDefault(u => u.id == unit_id);
        }

        public WeaponVO FindWeapon(int weapon_id)
        {
            return weapons.FirstOrDefault(w => w.id == weapon_id);
        }
    }
}
