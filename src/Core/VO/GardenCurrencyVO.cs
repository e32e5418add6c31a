/*
 * Gold, silver and bronze amounts of garden currency.
 */
namespace Core.VO
{
    [System.Serializable]
    public class GardenCurrencyVO
    {
        public int gold;
        public int silver;
        public int bronze;
    }
}
