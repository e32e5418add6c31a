/*
 * Holds the combo icon sprite for each state, indexed by the integer value of WeaponType. Each
 * list needs an entry for every weapon type in enum order; a missing entry throws
 * ArgumentOutOfRangeException.
 */
using System.Collections.Generic;
using Core.Battle.Message;
using UnityEngine;

namespace Scenes.Battle
{
    public class BattleComboAssets : MonoBehaviour
    {
        [SerializeField]
        private List<Sprite> _decidedIcons;

        [SerializeField]
        private List<Sprite> _selectedIcons;

        [SerializeField]
        private List<Sprite> _inactiveIcons;

        public Sprite DecidedIcon(Core.WeaponType weaponType)
        { 
            return _decidedIcons[(int)weaponType];
        }

        public Sprite SeletedIcon(Core.WeaponType weaponType) 
        { 
            return _selectedIcons[(int)weaponType]; 
        }

        public Sprite InactiveIcon(Core.WeaponType weaponType) 
        { 
            return _inactiveIcons[(int)weaponType];
        }
    }
}
