/*
 * A garden room handled as an item: it refers to its objects and units through id lists, and to
 * its background, floor and wall through single ids. Both its asset path and its icon path use the
 * garden icon folder with graphic_code.
 */
using System.Collections.Generic;

using UnityEngine;

using AssetBundles;

using Scenes.Garden;

namespace Core.VO
{
    [System.Serializable]
    public class GardenRoomVO : GardenItemVO
    {
        public List<int> garden_object_ids;
        public List<int> unit_ids;
        public int garden_code;
        public int garden_background_id;
        public int garden_floor_id;
        public int garden_wall_id;

        public override GardenItemType item_type => GardenItemType.Room;
        public override Sprite FindIcon(GardenAssets assets) { return assets.sceneAssets.Find<Sprite>(icon_path); }
        public override string path => Paths.garden_icon + graphic_code;
        public override string icon_path => IconPath(this.graphic_code);

        public static string IconPath(string graphicCode)
        {
            return $"Assets/ServerAssets/{Paths.garden_icon}/{graphicCode}.png";
        }
    }
}
