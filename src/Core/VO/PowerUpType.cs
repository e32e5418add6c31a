/*
 * Addition is 1 and Multiplication 2, so no member has value zero.
 */
namespace Core.VO
{
	public enum PowerUpType
	{
		Addition = 1,
		Multiplication
	}
}
