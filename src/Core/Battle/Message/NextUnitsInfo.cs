/*
 * Message giving one player's upcoming units. Each NextUnit, which SelectingUnitsInfo also uses,
 * carries a special ability flag and a curse flag with its damage.
 */
using System;
using System.Collections.Generic;

namespace Core.Battle.Message {
	[Serializable]
	public class NextUnitsInfo : BattleMessage {
		public NextUnitPlayer player;
	}

	[Serializable]
	public class NextUnitPlayer {
		public int id;
		public List<NextUnit> units;
	}

	[Serializable]
	public class NextUnit {
		public int id;
		public bool sp_ability_flg;
		public bool curse_flg;
		public int curse_damage;
	}
}
