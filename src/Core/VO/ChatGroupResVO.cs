using System;

namespace Core.VO
{
	/// <summary>
	/// Reply carrying one chat group, with its members and messages.
	/// </summary>
	[Serializable]
	public class ChatGroupResVO : BaseVO
	{
		public ChatGroupVO chat_group;
	}
}
