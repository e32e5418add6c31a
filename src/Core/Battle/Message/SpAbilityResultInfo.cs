/*
 * Message carrying nothing but a special ability result flag.
 */
using System;

namespace Core.Battle.Message {
	[Serializable]
	public class SpAbilityResultInfo : BattleMessage {
		public bool sp_ability_flg;
	}
}
