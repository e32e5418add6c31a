using System;

namespace Core.VO
{
	/// <summary>
	/// A player id of 0 marks a system message.
	/// </summary>
	[Serializable]
	public class ChatMessageVO : BaseVO
	{
		public enum MessageType
		{
			Text,
			Stamp,
			DungeonEntry,
		}

		public MessageType message_type;
		public ChatGroupMemberVO player;
		public string body;
		public StampVO stamp;
		public DungeonEntryVO dungeon_entry;
		public string created_date;
		public string created_time;
	}
}
