/*
 * Message that names a new target by id through its single target_id field.
 */
using System;

namespace Core.Battle.Message {
	[Serializable]
	public class ChangeTargetInfo : BattleMessage {
		public int target_id;
	}
}
