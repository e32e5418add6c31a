/*
 * Regeneration message for one turn. Each Regene gives the target kind, an id, an hp value and an
 * amount.
 */
using System;
using System.Collections.Generic;

namespace Core.Battle.Message {
	[Serializable]
	public class RegeneInfo : BattleMessage {
		public int turn;
		public List<Regene> regenes;
	}

	[Serializable]
	public class Regene {
		public TargetType target_type;
		public int id;
		public int hp;
		public int amount;
	}
}
