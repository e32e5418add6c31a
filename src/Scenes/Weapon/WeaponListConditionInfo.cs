/*
 * Holds the filter and sort settings for a weapon list: per-type flags, a lock flag, the sort type
 * with its display label, and the order direction. By default every type flag is on, sorting is by
 * level and the order is descending.
 */
using System.Collections.Generic;
using Core;

namespace Scenes.Weapon
{
    public class WeaponListConditionInfo
    {
        /// <summary>
        /// One flag per weapon type, indexed by the WeaponType value counted from Sword
        /// (WeaponType - 1); the list needs an entry for every type read below.
        /// </summary>
        public List<bool> weaponTypes = new List<bool>()
        {
            true,
            true,
            true,
            true,
            true,
            true
        };

        public bool weaponTypeSword
        {
            get { return weaponTypes[(int) WeaponType.Sword - 1]; }
        }

        public bool weaponTypeSpear
        {
            get { return weaponTypes[(int) WeaponType.Spear - 1]; }
        }

        public bool weaponTypeAxe
        {
            get { return weaponTypes[(int) WeaponType.Axe - 1]; }
        }

        public bool weaponTypeBow
        {
            get { return weaponTypes[(int) WeaponType.Bow - 1]; }
        }

        public bool weaponTypeMagic
        {
            get { return weaponTypes[(int) WeaponType.Magic - 1]; }
        }

        public bool weaponTypeHeal
        {
            get { return weaponTypes[(int) WeaponType.Heal - 1]; }
        }

        public bool locked = true;

        public SortType sortType = SortType.Level;
        /// <summary>
        /// Display labels indexed by the integer value of sortType, with an empty label at index 0.
        /// The array needs an entry for every SortType value that sortName is asked for.
        /// </summary>
        public string[] sortNames = {
            "", 
            "レベル",
            "レアリティ",
            "入手順",
            "装備中",
            "限界突破",
            "精錬度",
            "HP",
            "攻撃力"
        };

        public string sortName
        {
            // A sortType whose integer value is past the end of the array throws
            // IndexOutOfRangeException.
            get { return sortNames[(int) sortType]; }
        }

        public OrderType orderType = OrderType.Desc;
    }
}
