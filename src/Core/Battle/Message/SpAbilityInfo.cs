/*
 * Message that pairs a player id with that player's special ability flag.
 */
using System;

namespace Core.Battle.Message {
	[Serializable]
	public class SpAbilityInfo : BattleMessage {
		public int player_id;
		public bool sp_ability_flg;
	}
}
