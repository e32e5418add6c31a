/*
 * Holds sprite tables for unit cells and maps enum values to sprites by using each enum's integer
 * value as a list index. Each list's order must follow its enum and be long enough for every value
 * in use.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Scenes.Unit
{
    public class UnitIconAssets : BaseScript
    {
        [SerializeField]
        List<Sprite> redWeaponAttrIcons = null;
        [SerializeField]
        List<Sprite> blueWeaponAttrIcons = null;
        [SerializeField]
        List<Sprite> greenWeaponAttrIcons = null;
        [SerializeField]
        List<Sprite> frameIcons = null;
        [SerializeField]
        List<Sprite> bgAssets = null;
        [SerializeField]
        Sprite rarityIcon = null;

        /// <summary>
        /// Picks the list by attribute and indexes it by weapon type; any attribute other than Red,
        /// Blue or Green falls back to the red list.
        /// </summary>
        public Sprite GetWeaponAttrIcon(AttrType attrType, WeaponType weaponType)
        {
            switch (attrType)
            {
                case AttrType.Red:
                    return redWeaponAttrIcons[(int)weaponType];
                case AttrType.Blue:
                    return blueWeaponAttrIcons[(int)weaponType];
                case AttrType.Green:
                    return greenWeaponAttrIcons[(int)weaponType];
                default:
                    return redWeaponAttrIcons[(int)weaponType];
            }
        }

        public Sprite GetFrame(RarityType rarityType)
        {
            return frameIcons[(int)rarityType];
        }

        public Sprite GetBg(RarityType rarityType)
        {
            return bgAssets[(int)rarityType];
        }
    }
}
