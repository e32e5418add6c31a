/*
 * Names garden object kinds, with None as the zero default value.
 */
namespace Core.VO
{
	public enum GardenObjectType
	{
		None,
		Normal,
		Upgradable,
		StatusUp,
		Generatable
	}
}
