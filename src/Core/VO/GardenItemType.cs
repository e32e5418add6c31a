/*
 * Names the kinds of item a garden holds, with None first.
 */
namespace Core.VO
{
	public enum GardenItemType
	{
		None,
		Char,
		Object,
		Wall,
		Floor,
		Bg,
		Room
	}
}
