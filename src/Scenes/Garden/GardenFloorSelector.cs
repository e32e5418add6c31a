/*
 * Lists every floor and marks the one used by the current garden as disabled. Choosing a floor
 * hides the selector, asks the scene to change the floor, and re-enables the raycasters once the
 * scene reports the change is done.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Core;
using Shared.Modal;

namespace Scenes.Garden
{
    /// <summary>
    /// 壁紙・床紙選択
    /// </summary>
    class GardenFloorSelector : GardenSelector
    {
        public override void Show(GardenAssets assets, GardenVO vo)
        {
            int cur_id = vo.current_garden.garden_floor.id;
            // The Select sets the disable flag directly on the floor VOs as a side effect, and
            // ToList runs it once for every floor.
            List<GardenItemVO> items = vo.garden_floors.Select(f => { f.disable = cur_id == f.id; return f; }).ToList<GardenItemVO>();
            ShowScrollView(vo, items, assets);
        }

        protected override void OnSelectItem(GardenSelectItem selectItem)
        {
            Hide();

            scene.ChangeFloor(selectItem.vo.id, () => {
                scene.SetEnableRaycasters();
            });

            scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Tap);
        }
    }
}
