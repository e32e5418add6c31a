/*
 * Names kinds of garden product, with None as the zero default.
 */
namespace Core.VO
{
	public enum GardenProductType
	{
		None,
		AP,
		RP,
		Item,
		Bronze
	}
}
