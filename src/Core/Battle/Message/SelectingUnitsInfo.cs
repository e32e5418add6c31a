/*
 * Message with a player id and that player's selecting units, which reuse NextUnit.
 */
using System;
using System.Collections.Generic;

namespace Core.Battle.Message {
	[Serializable]
	public class SelectingUnitsInfo : BattleMessage {
		public int player_id;
		public List<NextUnit> selecting_units; // ２人で共用のため、playerの指定が必要
	}
}
