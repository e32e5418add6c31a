/*
 * Abstract base for the garden background, floor, wall, object, room and unit records, holding
 * their shared id, name, graphic code and filter category. Subclasses supply the item type, the
 * asset path, the icon path and the bundle that FindIcon searches.
 */
using System.Collections.Generic;

using UnityEngine;

using AssetBundles;

using Scenes.Garden;

namespace Core.VO
{
    [System.Serializable]
    public abstract class GardenItemVO : BaseVO
    {
        public int id;
        public string name;
        public string graphic_code;
        public GardenFilterType object_sort;
        /// <summary>
        /// Protected, so only subclasses create instances.
        /// </summary>
        protected GardenItemVO() { }
        public abstract Sprite FindIcon(GardenAssets assets);
        public bool disable { get; set; }
        public bool exist_other { get; set; }
        public abstract GardenItemType item_type { get; }
        public abstract string path { get; }
        public abstract string icon_path { get; }

        /// <summary>
        /// Maps filter labels to GardenFilterType, with "All" mapping to None; keys use the default
        /// case-sensitive comparer, so a label must match its case exactly.
        /// </summary>
        public static readonly Dictionary<string, GardenFilterType> filterNames = new Dictionary<string, GardenFilterType>{
            {"All", GardenFilterType.None},
            {"Accessory", GardenFilterType.Accessory},
            {"Furniture", GardenFilterType.Furniture},
            {"Chair", GardenFilterType.Chair},
            {"Bed", GardenFilterType.Bed},
            {"Floor", GardenFilterType.Floor},
            {"Wall", GardenFilterType.Wall},
            {"Partition", GardenFilterType.Partition},
            {"Outdoors", GardenFilterType.Outdoors},
            {"Plant", GardenFilterType.Plant},
            {"Generatable", GardenFilterType.Generatable},
            {"StatusUp", GardenFilterType.StatusUp}
        };

        
    }
}
