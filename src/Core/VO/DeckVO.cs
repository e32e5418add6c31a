/*
 * A deck with its slot list and helpers that clear or look up a card by id across deck_units. The
 * Remove methods act on the first matching slot only and do nothing when no slot matches. The Is
 * methods report whether any slot matches. deck_units must be non-null for all of them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
    [System.Serializable]
    public class DeckVO : BaseVO
    {
        public int id;
        public int number;
        public bool selected;
        public string name;
        public List<DeckUnitVO> deck_units;

        /// <summary>
        /// Clears the whole slot, including its sub-commander and weapon, not just the commander.
        /// </summary>
        public void RemoveUnitById(int unit_id)
        {
            DeckUnitVO deckunintVO = deck_units.FirstOrDefault(u => u.unit_id == unit_id);
            if (deckunintVO != null)
            {
                deckunintVO.SetEmpty();
            }
        }

        /// <summary>
        /// Zeroes only the sub-commander id and keeps the slot's commander and weapon.
        /// </summary>
        public void RemoveSubUnitById(int sub_unit_id)
        {
            DeckUnitVO deckunintVO = deck_units.FirstOrDefault(u => u.sub_unit_id == sub_unit_id);
            if (deckunintVO != null)
            {
                deckunintVO.sub_unit_id = 0;
            }
        }

        public void RemoveWeaponById(int weapon_id)
        {
            DeckUnitVO deckunintVO = deck_units.FirstOrDefault(u => u.weapon_id == weapon_id);
            if (deckunintVO != null)
            {
                deckunintVO.weapon_id = 0;
            }
        }

        /// <summary>
        /// Because 0 marks an empty id, IsUnitInDeck(0) is true whenever any slot has no commander.
        /// </summary>
        public bool IsUnitInDeck(int unit_id)
        {
            return deck_units.Any(u => u.unit_id == unit_id);
        }

        public bool IsUnitInSubDeck(int unit_id)
        {
            return deck_units.Any(u => u.sub_unit_id == unit_id);
        }

        public bool IsWeaponInDeck(int weapon_id)
        {
            return deck_units.Any(u => u.weapon_id == weapon_id);
        }
    }
}
