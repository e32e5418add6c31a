/*
 * Serializable holder for gold, silver and bronze amounts.
 */
using UnityEngine;
using System;

namespace Core.VO
{
	[Serializable]
	public class CurrencyVO : BaseVO
	{
		public int gold;
		public int silver;
		public int bronze;
	}
}
