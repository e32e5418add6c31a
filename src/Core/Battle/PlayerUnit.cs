/*
 * Serializable player record with hp, sp, an auto flag, buffs, debuffs and a title. Its units list
 * is the one that InitInfo.allAllyUnits flattens across players.
 */
using System;
using System.Collections.Generic;
using Core.Battle.Message;
using Core.VO;

namespace Core.Battle {
	[Serializable]
	public class PlayerUnit {
		public string name;
		public int id;
		public int order;
		public bool npc_flg;
		public int hp;
		public int max_hp;
		public int sp; // 現在保持しているS.P.
		public bool auto_flg; // 自動操作かどうか
		public List<AllyUnit> units;
		public List<BuffInfo> buffs;
		public List<DebuffInfo> debuffs;
		public List<string> action_graphics;
		public TitleVO title;
	}
}
