/*
 * One grade step of a garden object group, with three currency prices and required items; prices
 * joins the three prices into one label.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class GardenObjectGradeVO
    {
        public int group_code;
        public int level;
        public int gold;
        public int silver;
        public int bronze;
        public List<ItemVO> require_items_info;
        public string prices => $"金{this.gold} 銀{this.silver} 銅{this.bronze}";
    }
}
