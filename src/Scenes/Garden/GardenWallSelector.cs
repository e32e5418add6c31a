/*
 * Wall picker: Show marks the current garden's wall as disable and lists all walls in their given
 * order. Tapping one hides the panel, asks the scene to change to that wall, turns the scene's
 * raycasters back on once the change completes, and plays the tap sound.
 */
using Core;
using Core.VO;
using UnityEngine;
using System.Linq;

namespace Scenes.Garden
{
    public class GardenWallSelector : GardenSelector
    {
        public override void Show(GardenAssets assets, GardenVO vo)
        {
            var cur_id = vo.current_garden.garden_wall.id;
            var items = vo.garden_walls.Select(w =>
            {
                w.disable = w.id == cur_id;
                return w;
            }).ToList<GardenItemVO>();
            ShowScrollView(vo, items, assets);
        }

        protected override void OnSelectItem(GardenSelectItem selectItem)
        {
            Hide();
            scene.ChangeWall(selectItem.vo.id, delegate ()
            {
                scene.SetEnableRaycasters();
            });

            scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Tap);
        }
    }
}
