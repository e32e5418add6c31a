/*
 * Names friend list info kinds, with NONE as the zero default.
 */
namespace Scenes.Friend
{
	public enum FriendInfoType
	{
		NONE,
		FRIEND,
		APPLY,
		APPROVAL
	}
}
