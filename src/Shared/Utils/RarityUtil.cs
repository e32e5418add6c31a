/*
 * Maps a rarity to a Gold, Silver or Bronze colour type, with a stricter scale when the reward is
 * a unit.
 */
using Core;

namespace Shared.Utils
{
	/// <summary>
	/// レアリティ周辺のUtil
	/// </summary>
	public class RarityUtil
	{
		/// <summary>
		/// Unitはレアリティが文字列と数値で混在しているが、文字列から数値への変換を行う定義.
		/// </summary>
		#region Unit固有
		public static RarityColorType RarityToColor(RarityType rarityType, RewardType rewardType) {
			if (rewardType == RewardType.Unit) {
				return RarityToColorForUnit (rarityType);
			}
			return RarityToColor (rarityType);
		}
		#endregion

		/// <summary>
		/// Comparisons follow the enum's order: Epic or higher gives Gold, Rare up to below Epic
		/// gives Silver, and anything lower gives Bronze.
		/// </summary>
		public static RarityColorType RarityToColor(RarityType rarityType) {
			if(rarityType >= RarityType.Epic) {
				return RarityColorType.Gold;
			}

			if(rarityType >= RarityType.Rare) {
				return RarityColorType.Silver;
			}

			return RarityColorType.Bronze;
		}
		
		/// <summary>
		/// Legend or higher gives Gold, and above Epic but below Legend gives Silver. Epic itself
		/// and lower give Bronze.
		/// </summary>
		public static RarityColorType RarityToColorForUnit(RarityType rarityType) {
			if(rarityType >= RarityType.Legend) {
				return RarityColorType.Gold;
			}

			if(rarityType > RarityType.Epic) {
				return RarityColorType.Silver;
			}

			return RarityColorType.Bronze;
		} 
	}
}
