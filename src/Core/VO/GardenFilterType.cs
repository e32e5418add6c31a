/*
 * Names categories for filtering garden items, with None as value zero.
 */
namespace Core.VO
{
	public enum GardenFilterType
	{
		None,
		Accessory,
		Furniture,
		Chair,
		Bed,
		Floor,
		Wall,
		Partition,
		Outdoors,
		Plant,
		Generatable,
		StatusUp
	}
}
