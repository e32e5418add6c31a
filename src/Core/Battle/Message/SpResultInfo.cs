/*
 * Message giving an SpType together with a list of drawn Hand cards.
 */
using System;
using System.Collections.Generic;

namespace Core.Battle.Message {
	[Serializable]
	public class SpResultInfo : BattleMessage {
		public Command.SpType sp_type;
		public List<Hand> draw_units;
	}
}
