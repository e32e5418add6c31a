/*
 * Lists garden enhancement kinds, with None as the zero default.
 */
namespace Core.VO
{
	public enum GardenEnhancementType
	{
		None,
		StaminaSpeedUp,
		ExpItemUpAll,
		ExpItemUpRed,
		ExpItemUpBlue,
		ExpItemUpGreen,
		RankExpUp
	}
}
