/*
 * Garden background item; path and icon path are built from graphic_code, not code, and FindIcon
 * looks up the icon in the scene assets.
 */
using UnityEngine;

using AssetBundles;

using Scenes.Garden;

namespace Core.VO
{
    [System.Serializable]
    public class GardenBackgroundVO : GardenItemVO
    {
        public int code;

        public override GardenItemType item_type => GardenItemType.Bg;
        public override Sprite FindIcon(GardenAssets assets) { return assets.sceneAssets.Find<Sprite>(icon_path); }
        public override string path => Paths.garden_bg + graphic_code ;
        public override string icon_path => IconPath(this.graphic_code);

        public static string IconPath(string graphicCode)
        {
            // Graphic code "bg01" gives Assets/ServerAssets/ then the garden_bg_icon folder, then
            // bg01.png.
            return $"Assets/ServerAssets/{Paths.garden_bg_icon}/{graphicCode}.png";
        }
    }
}
