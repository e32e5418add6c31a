/*
 * Clothing option for a garden unit; its clothing and icon paths come from UnitVO helpers keyed by
 * code, and FindIcon loads the icon sprite from the clothing icon bundle.
 */
using UnityEngine;

using AssetBundles;

using Scenes.Garden;

namespace Core.VO
{
    [System.Serializable]
    public class GardenAvatarVO : BaseVO
    {
        public int code;
        public string name;
        public string description;
        public bool default_flg;
        public bool selected;

        public string Path(UnitShapeType shapeType) { return UnitVO.ChipClothingPath(this.code, shapeType); }
        public Sprite FindIcon(GardenAssets assets) { return assets.clothingIcons.Find<Sprite>(icon_path); }
        public string icon_path => IconPath(this.code);
        public static string IconPath(int code) { return UnitVO.ChipClothigIconPath(code); }
    }
}
