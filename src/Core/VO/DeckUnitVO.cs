/*
 * Models one deck slot as card ids, where zero marks an empty id, and also gives a slimmer triple
 * of ids for updates. Emptying and swapping change only card ids, never a slot's id or number, so
 * slots keep their place in the deck.
 */
namespace Core.VO
{
    [System.Serializable]
    public class DeckUnitVO
    {
        public int id;
        public int number;
        //指揮官カードID
        public int unit_id;
        //武器カードID
        public int weapon_id;
        //サブ指揮官ID
        public int sub_unit_id;

        /// <summary>
        /// Zeroes all three card ids; id and number stay so the slot keeps its position.
        /// </summary>
        public void SetEmpty()
        {
            this.unit_id = 0;
            this.sub_unit_id = 0;
            this.weapon_id = 0;
        }

        /// <summary>
        /// Swaps all three card ids through temporaries; passing the same object as a and b leaves
        /// it unchanged.
        /// </summary>
        public static void Swap(DeckUnitVO a, DeckUnitVO b)
        {
            var tmp_unit_id = a.unit_id;
            var tmp_sub_unit_id = a.sub_unit_id;
            var tmp_weapon_id = a.weapon_id;

            a.unit_id = b.unit_id;
            a.sub_unit_id = b.sub_unit_id;
            a.weapon_id = b.weapon_id;

            b.unit_id = tmp_unit_id;
            b.sub_unit_id = tmp_sub_unit_id;
            b.weapon_id = tmp_weapon_id;
        }

        /// <summary>
        /// Only sub_unit_id crosses over; each slot keeps its own commander and weapon.
        /// </summary>
        public static void SwapSubUnit(DeckUnitVO a, DeckUnitVO b)
        {
            var tmp_sub_unit_id = a.sub_unit_id;


            a.sub_unit_id = b.sub_unit_id;


            b.sub_unit_id = tmp_sub_unit_id;
        }
    }

    [System.Serializable]
    public class UpdateDeckUnitVO
    {
        public int unit_id;
        public int sub_unit_id;
        public int weapon_id;

        /// <summary>
        /// Arguments map one to one onto the fields, in the order unit, sub-commander, weapon.
        /// </summary>
        public UpdateDeckUnitVO(int unit_id, int sub_unit_id, int weapon_id)
        {
            this.unit_id = unit_id;
            this.sub_unit_id = sub_unit_id;
            this.weapon_id = weapon_id;
        }
    }
}
