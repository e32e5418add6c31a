/*
 * Serializable room records for dungeon entries: a single room, a room list, and the entry itself,
 * with an owner, three member fields and its chat groups. Dungeon holds a code and a name, and
 * DungeonEntryPlayer holds a player's id, rank, title and name.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class RoomInfoVO : BaseVO
	{

		public DungeonEntryVO dungeon_entry;
	}

	[Serializable]
	public class RoomListVO : BaseVO
	{
		public List<DungeonEntryVO> dungeon_entries;
	}

	[Serializable]
	public class DungeonEntryVO
	{
		public int id;
		public DungeonVO dungeon;
		public DungeonEntryPlayer owner;
		public DungeonEntryPlayer member1;
		public DungeonEntryPlayer member2;
		public DungeonEntryPlayer member3;
		public bool public_flg;
		public string room_num;
		public int elapsed_seconds;
		public List<DungeonEntryChatGroupVO> chat_groups;
		public List<int> sent_chat_group_ids;
	}

	[Serializable]
  public class DungeonEntryChatGroupVO : BaseVO
	{
		public int id;
		public string name;
  }

	[Serializable]
	public class Dungeon
	{
		public int code;
		public string name; // レイド or クエスト or デイリークエスト or 原種レイド
	}

	[Serializable]
	public class DungeonEntryPlayer
	{
		public int id;
		public int rank;
		public TitleVO title;
		public string name;
	}
}
