/*
 * Assigns explicit increasing integers with gaps, from None at -1 to Conflict at 100.
 */
namespace Core.VO
{
	public enum GardenOrderType
	{
        None = -1,
		Room = 0,
		Collision = 25,
		WallSprite = 28,
		Sprite = 30,
		NamePlate = 35,
		MoveHandler = 40,
		ConflictCollision = 90,
		Target = 95,
		Conflict = 100
	}
}
