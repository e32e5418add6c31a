/*
 * Holds the unit list's filter flags, sort type and order. The filter dialog and the order view
 * share one instance by reference and change it in place.
 */
using System.Collections.Generic;

namespace Scenes.Unit
{
    public class UnitListConditionInfo
    {
        /// <summary>
        /// Each list starts all true. The named getters below read fixed positions, and the filter
        /// dialog needs a button for each of these 3, 4 and 6 entries.
        /// </summary>
        public List<bool> attrTypes = new List<bool>() { true, true, true };
        public List<bool> iconTypes = new List<bool>() { true, true, true, true };
        public List<bool> weaponTypes = new List<bool>() { true, true, true, true, true, true };
        public SortType sortType = SortType.Level;
        /// <summary>
        /// sortName indexes this array by the integer value of sortType, so the order must follow
        /// SortType, with empty strings for values that have no label.
        /// </summary>
        public string[] sortNames = {
            string.Empty,
            "レベル",
            "レアリティ",
            "入手順",
            "編成中",
            "HP",
            "攻撃力",
            string.Empty,
            "限界突破" };
        public OrderType orderType = OrderType.Desc;
        public bool attrTypeRock { get { return attrTypes[0]; } }
        public bool attrTypeScissors { get { return attrTypes[1]; } }
        public bool attrTypePaper { get { return attrTypes[2]; } }
        public bool iconTypeAttack { get { return iconTypes[0]; } }
        public bool iconTypeBuff { get { return iconTypes[1]; } }
        public bool iconTypeDebuff { get { return iconTypes[2]; } }
        public bool iconTypeHeal { get { return iconTypes[3]; } }
        public bool weaponTypeSword { get { return weaponTypes[0]; } }
        public bool weaponTypeSpear { get { return weaponTypes[1]; } }
        public bool weaponTypeMagic { get { return weaponTypes[2]; } }
        public bool weaponTypeBow { get { return weaponTypes[3]; } }
        public bool weaponTypeAxe { get { return weaponTypes[4]; } }
        public bool weaponTypeHeal { get { return weaponTypes[5]; } }

        public string sortName
        {
            get
            {
                return sortNames[(int)sortType];
            }
        }
    }
}
