/*
 * Shows the weapon being combined, its cell and name, and enables the combine button only while at
 * least one material is selected. The material list is read live from materialsView, so
 * UpdateSelectedWeapons must be called after the selection changes. Init must set the weapon
 * before PutSourceWeapon uses it.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;
using System.Collections.Generic;

namespace Scenes.Weapon
{
    public class WeaponCombinePutWeaponBodyView : BaseScript
    {
        [SerializeField]
        private WeaponCombineMaterialWeaponListView materialsView;

        [SerializeField]
        private Text weaponName;

        [SerializeField]
        private WeaponCellView cellView;

        [SerializeField]
        private Button combineWeaponButton;

        private WeaponVO weaponVO;

        private List<WeaponVO> materialWeaponVOs {
            get {
                return materialsView.materialWeaponVOs;
            }
        }

        public void Init(WeaponVO weaponVO, UnityEngine.Events.UnityAction onCombine)
        {
            this.weaponVO = weaponVO;

            this.combineWeaponButton.SetListener(onCombine);
        }

        /// <summary>
        /// Fills the cell from the stored weapon with its name and lock mark hidden, puts the name
        /// in the separate text, and refreshes the button state before the view is shown.
        /// </summary>
        public void PutSourceWeapon(Sprite icon)
        {
            cellView.SetActive(true);
            cellView.SetData(weaponVO, icon, SortType.None);
            cellView.HideName();
            cellView.HideLocked();

            weaponName.text = weaponVO.name;

            UpdateSelectedWeapons();

            gameObject.SetActive(true);
        }

        public void HighlightStars()
        {
            cellView.Put();
        }

        /// <summary>
        /// Clears and hides the cell and empties the name, but leaves the GameObject active.
        /// </summary>
        public void RemoveSourceWeapon()
        {
            cellView.Clear();
            cellView.Default();
            cellView.SetActive(false);
            weaponName.text = string.Empty;
        }

        public void UpdateSelectedWeapons()
        {
            this.combineWeaponButton.SetInteractable(IsMaterials());
        }

        private bool IsMaterials()
        {
            return materialWeaponVOs.Count > 0;
        }
    }
}
