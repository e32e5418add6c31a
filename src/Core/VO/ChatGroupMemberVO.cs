/*
 * A chat member's profile; LoginAtStr runs last_accessed_seconds through GetLimitTimeStr anew on
 * every read.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class ChatGroupMemberVO : BaseVO
	{
		public int id;
		public string name;
		public string comment;
		public TitleVO title;
		public int chat_group_num;
		public int last_accessed_seconds;

		public string LoginAtStr { get { return last_accessed_seconds.GetLimitTimeStr(); } }
	}
}
