using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class ChatGroupListVO : BaseVO
	{
		public List<ChatGroupVO> chat_groups;
		public int max_chat_group_num;
		public int max_member_num;
		public List<ChatGroupMemberVO> friends;
		public List<StampVO> stamps;
		public List<StampVO> recent_stamps;
		/// <summary>
		/// Every stamp, so those sent by other members can be shown too.
		/// </summary>
		public List<StampVO> all_stamps;
	}
}
