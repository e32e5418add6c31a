/*
 * Shows the gold, silver and bronze amounts from a currency VO as text, and shows or hides its own
 * GameObject.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Weapon
{
	public class WeaponEnhanceCurrencyView : BaseScript
	{
		[SerializeField] private Text gold;
		[SerializeField] private Text silver;
		[SerializeField] private Text bronze;

		public void Init(CurrencyVO vo)
		{
			gold.text = vo.gold.ToString();
			bronze.text = vo.bronze.ToString();
			silver.text = vo.silver.ToString();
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
