/*
 * Two special commands: Shuffle is 0 and DrawOne is 1.
 */
namespace Core.Battle.Command {
	public enum SpType {
		Shuffle,
		DrawOne,
	}
}
