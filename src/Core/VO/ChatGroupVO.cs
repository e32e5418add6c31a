/*
 * One chat group with its members, its messages, and a flag for unread messages.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class ChatGroupVO : BaseVO
	{
		public int id;
		public string name;
		public List<ChatGroupMemberVO> members;
		public List<ChatMessageVO> chat_messages;
		public bool unread_flg;
	}
}
