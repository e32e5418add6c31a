/*
 * Lists the garden backgrounds for selection and marks the one now in use as disabled. Picking one
 * hides the selector, asks the scene to change the background, re-enables raycasters when that
 * finishes, and plays a tap sound.
 */
using System.Linq;
using Jalriren.Cri;
using Core.VO;

namespace Scenes.Garden
{
    internal class GardenBgSelector : GardenSelector
    {
        public override void Show(GardenAssets assets, GardenVO vo)
        {
            var cur_id = vo.current_garden.garden_background.id;
            var items = vo.garden_backgrounds.Select(b =>
            {
                b.disable = cur_id == b.id;
                return b as GardenItemVO;
            }).ToList();
            ShowScrollView(vo, items, assets);
        }

        protected override void OnSelectItem(GardenSelectItem selectItem)
        {
            Hide();
            scene.ChangeBg(selectItem.vo.id, () =>
            {
                scene.SetEnableRaycasters();
            });
            scene.PlayButtonSE(CriConsts.SeSystem.Tap);
        }
    }
}
