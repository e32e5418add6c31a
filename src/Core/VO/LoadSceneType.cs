/*
 * Names scene kinds to load, with None as the zero default.
 */
namespace Core.VO
{
	public enum LoadSceneType
	{
		None,
		Dungeon,
		Gacha
	}
}
