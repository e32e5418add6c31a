/*
 * A placeable garden object with its position and flip, its level and grade data, the effect it
 * grants and its timed item production. It uses the shared graphic_code path pattern with the
 * object folder and looks up icons in the object icon bundle, while actionTypeNames maps action
 * labels to GardenActionType.
 */
using System.Collections.Generic;

using UnityEngine;
using AssetBundles;
using Scenes.Garden;

namespace Core.VO
{
    [System.Serializable]
    public class GardenObjectVO : GardenItemVO
    {
        public int code;
        public float x;
        public float y;
        public bool flip;
        public int level;
        public GardenObjectType garden_object_type;
        public int exp_group_code;
        public int garden_code;
        public GardenActionType action_type;
        public string last_added_at;
        public GardenEnhancementType enhancement_type;
        public GardenEffectType effect_type;
        public AttrType effected_attribute_type;
        public WeaponType effected_weapon_type;
        public GardenProductType product_type;
        public int product_code;
        public int product_num;
        public int product_interval_minutes;
        public int product_limit_times;
        public int grade_group_code;
        public bool can_level_up;
        public int max_level;
        public string enhancement_label;
        public int enhancement_effect_ratio;
        public int next_enhancement_effect_ratio;
        public string description;
        public int effect_value;
        public bool can_get_products;
        public int remain_sec;
        public int add_product_num;
        /// <summary>
        /// True once add_product_num reaches product_limit_times; with a limit of 0 and a count of
        /// 0 it is already true.
        /// </summary>
        public bool isMaxProductNum => add_product_num >= product_limit_times;
        public override GardenItemType item_type => GardenItemType.Object;
        public override Sprite FindIcon(GardenAssets assets) { return assets.objIcons.Find<Sprite>(icon_path); }
        public override string path => Paths.garden_object + graphic_code;
        public override string icon_path => IconPath(this.graphic_code);

        /// <summary>
        /// Lookup keys must match case exactly; a label that is not listed throws when read through
        /// the indexer.
        /// </summary>
        public static readonly Dictionary<string, GardenActionType> actionTypeNames = new Dictionary<string, GardenActionType>{
            {"Normal", GardenActionType.Normal},
            {"LowSeat", GardenActionType.LowSeat},
            {"HighSeat", GardenActionType.HighSeat},
            {"Wall", GardenActionType.Wall},
            {"Floor", GardenActionType.Floor},
            {"TwoSeat", GardenActionType.TwoSeat},
            {"Bed", GardenActionType.Bed},
            {"EntireWall", GardenActionType.EntireWall},
            {"Unit", GardenActionType.Unit},
        };

        public static string IconPath(string graphicCode)
        {
            // Graphic code "desk" gives Assets/ServerAssets/ then the garden_object_icon folder,
            // then desk.png.
            return $"Assets/ServerAssets/{Paths.garden_object_icon}/{graphicCode}.png";
        }
    }
}
