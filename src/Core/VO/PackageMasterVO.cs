/*
 * Serializable package data with its item distributions, plus display labels for its price and
 * remaining days.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class PackageMasterVO : BaseVO
	{
		public int sort_order;
		public string name;
		public string asset_name;
		public string product_id;
		public int price;// 税抜き
		public bool term_limit;
		public float left_days;  // 何日後に消滅するか
		public List<PackageDistributionVO> distributions;

		public string PriceLabel
		{
			get
			{
				// "#,0" groups thousands, so 12000 becomes "12,000" and the label becomes
				// "￥12,000".
				var format = ConvertIntegerToCommaString(price);
				return "￥" + format;
			}
		}

		// "あと◯日" or "本日まで"
		public string LeftDayLabel
		{
			get
			{
				// Zero or less shows nothing, up to one day reads as today only, and anything more
				// is truncated, so 2.7 gives "あと2日".
				if (left_days <= 0)
				{
					return string.Empty;
				}
 
				if (left_days <= 1f)
				{
					return "本日まで";
				}
 
				return "あと" + (int)left_days + "日";
			}
		}

		private string ConvertIntegerToCommaString(int number)
		{
			return String.Format("{0:#,0}", number);
		}
	}

	[Serializable]
	public class PackageDistributionVO : BaseVO
	{
		public int kind;
		public long master_code;
		public int num;
		public string desc;
	}
}
