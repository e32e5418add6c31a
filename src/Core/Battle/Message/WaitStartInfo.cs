/*
 * Message carrying a single integer duration for a wait.
 */
using System;

namespace Core.Battle.Message {
	[Serializable]
	public class WaitStartInfo : BattleMessage {
		public int duration;
	}
}
