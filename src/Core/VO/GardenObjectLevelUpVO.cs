/*
 * Level-up response payload that carries garden objects, currency amounts and upgradable items.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class GardenObjectLevelUpVO : BaseVO
    {
        public List<GardenObjectVO> garden_objects;
        public GardenCurrencyVO currencies;
        public List<ItemVO> upgradable_items;
    }
}
