/*
 * Garden wall item built like the floor and background items: path and icon path come from
 * graphic_code under the wall folders, and FindIcon searches the scene assets.
 */
using UnityEngine;

using AssetBundles;

using Scenes.Garden;

namespace Core.VO
{
    [System.Serializable]
    public class GardenWallVO : GardenItemVO
    {
        public int code;
        public bool transparency;

        public override GardenItemType item_type => GardenItemType.Wall;
        public override Sprite FindIcon(GardenAssets assets) { return assets.sceneAssets.Find<Sprite>(icon_path); }
        public override string path => Paths.garden_wall + graphic_code;
        public override string icon_path => IconPath(this.graphic_code);

        public static string IconPath(string graphicCode)
        {
            return $"Assets/ServerAssets/{Paths.garden_wall_icon}/{graphicCode}.png";
        }
    }
}
