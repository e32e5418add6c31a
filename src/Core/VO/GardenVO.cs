/*
 * Full garden payload: rooms, the current garden, unit, object, background, floor and wall lists,
 * motion tables, currencies, grade masters and upgradable items.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class GardenVO : BaseVO
    {
        public List<GardenRoomVO> gardens;
        public CurrentGardenVO current_garden;
        public List<GardenUnitVO> units;
        public List<GardenObjectVO> garden_objects;
        public List<GardenBackgroundVO> garden_backgrounds;
        public List<GardenFloorVO> garden_floors;
        public List<GardenWallVO> garden_walls;
        public GardenMotionVO motions;
        public GardenCurrencyVO currencies;
        public List<GardenObjectGradeVO> garden_object_grade_masters;
        public List<ItemVO> upgradable_items;
    }

    /// <summary>
    /// The current garden, with unit and object capacity limits and its units, objects, background,
    /// floor and wall held as full records rather than ids.
    /// </summary>
    [System.Serializable]
    public class CurrentGardenVO : BaseVO
    {
        public int id;
        public string name;
        public int max_units_num;
        public int max_objects_num;
        public int garden_type;
        public int garden_code;
        public List<GardenUnitVO> units;
        public List<GardenObjectVO> garden_objects;
        public GardenBackgroundVO garden_background;
        public GardenFloorVO garden_floor;
        public GardenWallVO garden_wall;
    }
}
