/*
 * Keeps one weapon type's row of combo icons, one per required unit, and moves each icon between
 * inactive, selected by another player and completed. Sync and Reset rebuild all states from
 * server data. Decided, SelectedByOther and UnselectedByOther change one icon at a time, then
 * report through the enable or disable callbacks whether an inactive icon is left. The cursor
 * object is shared with the other groups and is moved under an icon when the local player selects
 * this type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Battle.Message;
using UnityEngine;

namespace Scenes.Battle
{
    public class BattleComboGroup
    {
        private WeaponType _weaponType;

        private List<BattleComboIcon> _comboIcons;

        private GameObject _cursor;

        private GameObject _container;

        private Action<WeaponType> _onComboEnable;
        private Action<WeaponType> _onComboDisable;

        public BattleComboGroup(Combo combo, BattleComboAssets assets, GameObject comboIconPrefab, GameObject comboIconContainer, GameObject cursor)
        {
            _weaponType = combo.weapon_type;
            _comboIcons = new List<BattleComboIcon>();
            _container = comboIconContainer;
            _cursor = cursor;

            // Icons are created only here, so require_num fixes the row length for the group's
            // lifetime.
            for (int i = 0; i < combo.require_num; i++)
            {
                CreateComboIcon(combo.weapon_type, assets, comboIconPrefab);
            }

        }

        public WeaponType WeaponType
        {
            get { return _weaponType; }
        }

        public void RegisterCallback(Action<WeaponType> onComboEnable, Action<WeaponType> onComboDisable)
        {
            _onComboEnable = onComboEnable;
            _onComboDisable = onComboDisable;
        }

        /// <summary>
        /// Ignores combos of another weapon type. The first combo.num icons become completed and
        /// the rest inactive. With 3 icons and num 2, icons 0 and 1 complete and icon 2 goes
        /// inactive, dropping any selection by another player. A num above the icon count completes
        /// all icons. Callbacks are not fired.
        /// </summary>
        public void Sync(Combo combo)
        {
            if (combo.weapon_type != _weaponType)
            {
                return;
            }

            int count = _comboIcons.Count();
            for (int i = 0; i < count; i++)
            {
                BattleComboIcon icon = _comboIcons[i];
                if (i < combo.num)
                {
                    if (!icon.IsCompleted)
                    {
                        icon.Complete();
                    }
                    continue;
                }

                if (!icon.IsInactive)
                {
                    icon.Deactivate();
                }
            }
        }

        /// <summary>
        /// Returns every icon to inactive, completed ones included; callbacks are not fired.
        /// </summary>
        public void Reset(Combo combo)
        {
            if (combo.weapon_type != _weaponType)
            {
                return;
            }

            int count = _comboIcons.Count();
            for (int i = 0; i < count; i++)
            {
                BattleComboIcon icon = _comboIcons[i];

                if (!icon.IsInactive)
                {
                    icon.Deactivate();
                }
            }
        }

        BattleComboIcon CreateComboIcon(WeaponType weaponType, BattleComboAssets assets, GameObject comboIconPrefab)
        {
            var comboIcon = _container.AddPrefab(comboIconPrefab);
            var icon = comboIcon.GetComponent<BattleComboIcon>();
            icon.Init(weaponType, assets);
            _comboIcons.Add(icon);
            return icon;
        }

        /// <summary>
        /// Completes the first icon not yet completed, whether it is inactive or selected by
        /// another player, and runs the callback through it. When all icons are already completed
        /// the callback is not run. If no inactive icon remains afterwards, the disable callback
        /// fires.
        /// </summary>
        public void Decided(Action callback)
        {
            BattleComboIcon icon = NotCompletedIcons().FirstOrDefault();
            if (icon != null)
            {
                icon.Complete(callback);
            }

            DisableCallbackIfNeeded();
        }

        /// <summary>
        /// Parents the shared cursor to the first icon not yet completed and centres it there. When
        /// every icon is completed, the cursor is left as it is.
        /// </summary>
        public void SelectedBySelf()
        {
            BattleComboIcon icon = NotCompletedIcons().FirstOrDefault();
            if (icon != null)
            {
                _cursor.SetActive(true);
                _cursor.transform.SetParent(null);
                _cursor.transform.SetParent(icon.transform);
                _cursor.transform.localPosition = new Vector3(0, 0, 0);   
                return;
            }
        }

        /// <summary>
        /// Marks the first inactive icon as taken by another player, and fires the disable callback
        /// if it was the last inactive one. Example: with one completed and one inactive icon, this
        /// selection makes the type unavailable.
        /// </summary>
        public void SelectedByOther() 
        {
            BattleComboIcon icon = InactiveIcons().FirstOrDefault();
            if (icon != null)
            {
                icon.SelectedByOther();
                DisableCallbackIfNeeded();
            }
        }

        public void UnselectedBySelf() 
        {
            _cursor.SetActive(false);
        }

        /// <summary>
        /// Frees one icon taken by another player. That icon is inactive again, so the enable
        /// callback always fires when an icon was found.
        /// </summary>
        public void UnselectedByOther() 
        {
            BattleComboIcon icon = SelectedByOtherIcons().FirstOrDefault();
            if (icon != null)
            {
                icon.Deactivate();
                EnableCallbackIfNeeded();
            }
        }

        IEnumerable<BattleComboIcon> SelectedByOtherIcons()
        {
            return _comboIcons.Where(c => c.IsSelectedByOther);
        }

        IEnumerable<BattleComboIcon> InactiveIcons()
        {
            return _comboIcons.Where(c => c.IsInactive);
        }

        IEnumerable<BattleComboIcon> NotCompletedIcons()
        {
            return _comboIcons.Where(c => !c.IsCompleted);
        }

        void EnableCallbackIfNeeded()
        {
            if (!IsEnabled())
            {
                return;
            }
            OnComboEnable();
        }

        void DisableCallbackIfNeeded()
        {
            if (IsEnabled())
            {
                return;
            }
            OnComboDisable();
        }

        /// <summary>
        /// True while at least one icon is inactive, that is, neither completed nor taken by
        /// another player.
        /// </summary>
        public bool IsEnabled()
        {
            return InactiveIcons().Count() > 0;
        }

        void OnComboEnable()
        {
            // A missing callback is skipped, so this also works before RegisterCallback.
            if (_onComboEnable == null)
            {
                return;
            }

            _onComboEnable(_weaponType);
        }

        void OnComboDisable()
        {
            // A missing callback is skipped, so this also works before RegisterCallback.
            if (_onComboDisable == null)
            {
                return;
            }

            _onComboDisable(_weaponType);        
        }

        public bool ContainsIcon()
        {
            return _comboIcons.Count > 0;
        }
        
    }
}
