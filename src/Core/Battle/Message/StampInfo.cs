/*
 * Message wrapping a single Stamp record together with a player id.
 */
using System;

namespace Core.Battle.Message {
	[Serializable]
	public class StampInfo : BattleMessage {
		public int player_id; // スタンプを送ったplayer
		public Stamp stamp;

	}
}
