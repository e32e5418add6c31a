/*
 * Maps weapon types and rarity values to sprites through serialized lists indexed directly by that
 * value, so each list needs an entry at every index used.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace Scenes.Weapon
{
    public class WeaponIconAssets : BaseScript
    {
        [SerializeField] List<Sprite> weaponIcons;
        [SerializeField] List<Sprite> frameIcons;
        [SerializeField] List<Sprite> bgs;
        [SerializeField] List<Sprite> stars;

        public Sprite GetWeaponIcon(WeaponType weaponType)
        {
            return weaponIcons[(int) weaponType];
        }

        public Sprite GetFrameIcon(int rarityType)
        {
            return frameIcons[rarityType];
        }

        public Sprite GetBg(int rarityType)
        {
            return bgs[rarityType];
        }

        public Sprite GetStar(int rarityType)
        {
            // A null slot gives null instead of a sprite; an index past the end of the list still
            // throws ArgumentOutOfRangeException.
            if (stars[rarityType] != null)
            {
                return stars[rarityType];
            }

            return null;
        }
    }
}
