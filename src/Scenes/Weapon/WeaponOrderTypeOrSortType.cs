/*
 * Weapon sort direction and key enums; SortType skips 9, as Code is 10.
 */
namespace Scenes.Weapon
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
		Equip,
		Evolve,
		Enhance,
		Hp,
		Power,
		Code = 10
	}
}
