/*
 * Fills one table row. Each serialized cell takes the weapon at its own position in the row's
 * WeaponListInfo, and cells beyond the row's weapon count are cleared and hidden, so a short last
 * row shows only its own weapons.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;
using UnityEngine;

namespace Scenes.Weapon
{
    public class WeaponListChildView : TableViewCell<WeaponListInfo>
    {
        [SerializeField] List<WeaponCellView> cells;

        public override void UpdateContent(WeaponListInfo info)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                WeaponCellView cell = cells[i].GetComponent<WeaponCellView>();

                if (info.weapons.Count > i)
                {
                    // Declared inside the loop, so each description delegate captures its own
                    // weapon rather than the last one.
                    WeaponVO weaponVO = info.weapons[i];
                    Sprite icon = info.sceneAssets.Find<Sprite>(weaponVO.icon_path);

                    cell.SetData(weaponVO, icon, info.sortType, info.selectedId,
                        info.onInit, info.onClick, info.onLongTap);
                    cell.SetActive(true);
                    if (info.showWeaponName)
                    {
                        cell.ShowName();
                    }
                    else
                    {
                        cell.HideName();
                    }

                    if (cell.descriptionTrigger != null)
                    {
                        cell.descriptionTrigger.sceneAssets = info.sceneAssets;
                        cell.descriptionTrigger.delegateWeapon = () => weaponVO;
                    }
                }
                else
                {
                    // Clear runs before the cell is hidden, so a reused cell drops its old weapon
                    // and its button listeners.
                    cell.Clear();
                    cell.SetActive(false);
                }
            }
        }
    }
}
