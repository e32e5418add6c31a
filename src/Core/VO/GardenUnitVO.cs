/*
 * A unit placed in the garden, with position, shape, current and default outfits, and the outfits
 * it may wear. Unlike the other garden items, its asset and icon paths are keyed by
 * default_avatar.code and its body path by code. default_avatar must be set before path or
 * icon_path is read.
 */
using System.Collections.Generic;

using UnityEngine;

using AssetBundles;

using Scenes.Garden;

namespace Core.VO
{
    [System.Serializable]
    public class GardenUnitVO : GardenItemVO
    {
        public int code;
        public float x;
        public float y;
        public GardenAvatarVO default_avatar;
        public GardenAvatarVO avatar;
        public List<GardenAvatarVO> available_avatars;
        public UnitShapeType shape_type;
        public int motion_pattern;
        public int trans_tap_num;

        public override GardenItemType item_type => GardenItemType.Char;
        public override Sprite FindIcon(GardenAssets assets) { return assets.charaIcons.Find<Sprite>(icon_path); }
        public override string path => Paths.char_chip + "c_" + default_avatar.code;
        public string body_path => UnitVO.ChipBodyPath(code);
        public override string icon_path => IconPath(default_avatar.code);

        public static string IconPath(int avatarCode)
        {
            return UnitVO.ChipIconPath(avatarCode);
        }
    }
}
