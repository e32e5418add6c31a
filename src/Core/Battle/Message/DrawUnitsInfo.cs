/*
 * Message that lists the drawn Hand cards and, separately, a list of curse unit ids.
 */
using System;
using System.Collections.Generic;

namespace Core.Battle.Message {
	[Serializable]
	public class DrawUnitsInfo : BattleMessage {
		public List<Hand> draw_units;
		public List<int> curse_unit_ids;
	}
}
