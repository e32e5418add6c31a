using System;

namespace Faye
{
	public static class Util
	{
		public static bool IsDevelopmentBuild
		{
			get { return UnityEngine.Debug.isDebugBuild; }
		}

		/// <summary>
		/// Writes a non-negative value in the given radix (2 to 36) with lower-case digits, e.g.
		/// 35 in radix 36 gives "z".
		/// </summary>
		public static string IntToN(int value, int radix)
		{
			const string digits = "0123456789abcdefghijklmnopqrstuvwxyz";
			string result = string.Empty;
			do {
				result = digits[value % radix] + result;
				value /= radix;
			} while (value > 0);
			return result;
		}
	}
}
