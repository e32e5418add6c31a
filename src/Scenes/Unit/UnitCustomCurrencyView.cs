/*
 * Writes gold, silver and bronze amounts into three text fields. The one-argument Init shows the
 * amounts as they are. The two-argument Init shows required amounts and colors each one by
 * comparing it with the current amount.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Unit
{
    public class UnitCustomCurrencyView : BaseScript
    {
        [SerializeField] Text gold;
        [SerializeField] Text silver;
        [SerializeField] Text bronze;

        public void Init(CurrencyVO vo)
        {
            gold.text = vo.gold.ToString();
            bronze.text = vo.bronze.ToString();
            silver.text = vo.silver.ToString();
        }

        public void Init(CurrencyVO required, CurrencyVO current)
        {
            gold.text = required.gold.ToString();
            // The first color is used when the current amount is below the required one, e.g. 50
            // gold held against 80 required; equal or greater amounts get the second color.
            gold.color = current.gold < required.gold ? 0xf13333ff.ToColor() : 0x323232ff.ToColor();
            silver.text = required.silver.ToString();
            silver.color = current.silver < required.silver ? 0xf13333ff.ToColor() : 0x323232ff.ToColor();
            bronze.text = required.bronze.ToString();
            bronze.color = current.bronze < required.bronze ? 0xf13333ff.ToColor() : 0x323232ff.ToColor();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
