/*
 * Garden floor item that builds its asset and icon paths from graphic_code, as the background and
 * wall items do, and looks up its icon in the scene assets.
 */
using UnityEngine;

using AssetBundles;

using Scenes.Garden;

namespace Core.VO
{
    [System.Serializable]
    public class GardenFloorVO : GardenItemVO
    {
        public int code;
        public int repeat_num;

        public override GardenItemType item_type => GardenItemType.Floor;
        public override Sprite FindIcon(GardenAssets assets) { return assets.sceneAssets.Find<Sprite>(icon_path); }
        public override string path => Paths.garden_floor + graphic_code;
        public override string icon_path => IconPath(this.graphic_code);

        public static string IconPath(string graphicCode)
        {
            // Same layout as the other garden icons, placed under the floor icon folder.
            return $"Assets/ServerAssets/{Paths.garden_floor_icon}/{graphicCode}.png";
        }
    }
}
