/*
 * Declares sort direction and sort key enums for Unit scenes, each None first.
 */
namespace Scenes.Unit
{
	public enum OrderType
	{
		None,
		Asc,
		Desc
	}

	public enum SortType
	{
		None,
		Level,
		Rarity,
		Id,
		InDeck,
		Hp,
		Power,
		Code,
		Evolve
	}
}
