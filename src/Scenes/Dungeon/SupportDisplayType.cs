/*
 * Lists three display choices for dungeon support, with DeckPower as value zero.
 */
namespace Scenes.Dungeon
{
	public enum SupportDisplayType
	{
		DeckPower,
		AttrBalance,
		Comment
	}
}
