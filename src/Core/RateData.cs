/*
 * Persists whether the rate prompt may still appear; it stays true until the user answers the
 * prompt.
 */
using Core;

namespace Core
{
	public class RateData : SavableSingleton<RateData>
	{
		public bool viewRateWindow = true;
	}
}
