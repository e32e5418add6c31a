/*
 * Nine garden action kinds valued 0 to 8, with Normal first and Unit last.
 */
namespace Core.VO
{
	public enum GardenActionType
	{
		Normal,
		LowSeat,
		HighSeat,
		Wall,
		Floor,
		TwoSeat,
		Bed,
		EntireWall,
		Unit
	}
}
