/*
 * Shows combo progress as rows of icons, with one BattleComboGroup per weapon type. Apply and
 * Reset create a group the first time a weapon type appears, then sync or clear it from the
 * server's Combo data. Unit selection and decision events are forwarded to the matching group. The
 * enable and disable callbacks reach a group only when it is created, so RegisterCallback has to
 * come before the first Apply or Reset for every group to get them. The shine object is handed to
 * each group as its shared selection cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Battle.Message;
using UnityEngine;

namespace Scenes.Battle
{
    public class BattleCombo : BaseScript
    {
        [SerializeField]
        private GameObject _comboIconPrefab;

        [SerializeField]
        private GameObject _comboIconContainer;

        [SerializeField]
        private BattleComboAssets _comboAssets;

        [SerializeField]
        private GameObject _cmoboShine;

        /// <summary>
        /// Holds at most one group per weapon type, because a group is looked up before a new one
        /// is created.
        /// </summary>
        private List<BattleComboGroup> _comboGroups = new List<BattleComboGroup>();

        private Action<WeaponType> _onComboEnable;
        private Action<WeaponType> _onComboDisable;

        /// <summary>
        /// Stays hidden when no group has any icon, for example when every combo requires zero
        /// units.
        /// </summary>
        public void ShowIfNeeded()
        {
            if (!NeedsToShow())
            {
                return;
            }
            gameObject.SetActive(true);
        }

        bool NeedsToShow()
        {
            return _comboGroups.Any(comboGroup => comboGroup.ContainsIcon());
        }

        public void RegisterCallback(Action<WeaponType> onComboEnable, Action<WeaponType> onComboDisable)
        {
            _onComboEnable = onComboEnable;
            _onComboDisable = onComboDisable;
        }

        public void Apply(List<Combo> combos)
        {
            // Hides the cursor first; a later self-selection brings it back.
            _cmoboShine.SetActive(false);
            foreach (Combo combo in combos)
            {
                BattleComboGroup group = FindComboGroup(combo.weapon_type) ?? CreateComboGroup(combo);
                group.Sync(combo);
            }
        }

        public void Reset(List<Combo> combos)
        {
            foreach (Combo combo in combos)
            {
                BattleComboGroup group = FindComboGroup(combo.weapon_type) ?? CreateComboGroup(combo);
                group.Reset(combo);
            }
        }

        BattleComboGroup CreateComboGroup(Combo combo)
        {
            BattleComboGroup group = new BattleComboGroup(combo, _comboAssets, _comboIconPrefab, _comboIconContainer, _cmoboShine);
            group.RegisterCallback(_onComboEnable, _onComboDisable);
            _comboGroups.Add(group);
            return group;
        }

        BattleComboGroup FindComboGroup(WeaponType weaponType)
        {
            return _comboGroups.FirstOrDefault((g) => g.WeaponType == weaponType);
        }

        /// <summary>
        /// Weapon types without a group are skipped. Each group that completes an icon runs the
        /// callback, so it can run once per decided type.
        /// </summary>
        public void OnDecideUnit(List<WeaponType> decidedWeaponTypes, Action callback)
        {
            foreach (WeaponType weaponType in decidedWeaponTypes)
            {
                BattleComboGroup group = FindComboGroup(weaponType);
                if (group != null)
                {
                    group.Decided(callback);
                }
            }
        }

        /// <summary>
        /// Unselections run first, so a weapon type that appears in both lists ends up selected by
        /// another player.
        /// </summary>
        public void OnSelectUnit(List<WeaponType> selectedWeaponTypes, List<WeaponType> unselectedWeaponTypes, Action callback)
        {
            foreach (WeaponType weaponType in unselectedWeaponTypes)
            {
                Unselect(weaponType, false);
            }

            foreach (WeaponType weaponType in selectedWeaponTypes)
            {
                Select(weaponType, false);
            }
        }

        public void Select(WeaponType weaponType, bool self)
        {
            BattleComboGroup group = FindComboGroup(weaponType);
            if (group == null)
            {
                return;
            }

            if (self)
            {
                group.SelectedBySelf();
            }
            else
            {
                group.SelectedByOther();
            }

        }

        public void Unselect(WeaponType weaponType, bool self)
        {
            BattleComboGroup group = FindComboGroup(weaponType);
            if (group == null)
            {
                return;
            }

            if (self)
            {
                group.UnselectedBySelf();
            }
            else
            {
                group.UnselectedByOther();
            }
        }

        /// <summary>
        /// A weapon type counts as enabled while its group still has an inactive icon.
        /// </summary>
        public List<WeaponType> GetEnableWeaponTypes()
        {
            return _comboGroups.Where((g) => g.IsEnabled()).Select((g) => g.WeaponType).ToList();
        }
    }
}
