/*
 * Message carrying enemy lines. Each EnemyLine pairs an enemy id and a frame type with its display
 * text.
 */
using System;
using System.Collections.Generic;

namespace Core.Battle.Message {
	[Serializable]
	public class EnemyLinesInfo : BattleMessage {
		public List<EnemyLine> lines;
	}

	[Serializable]
	public class EnemyLine {
		public int enmey_id;
		public int frame_type;
		public string text;
	}
}
