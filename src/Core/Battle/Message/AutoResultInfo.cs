/*
 * Message body that adds a single auto_flg flag to the shared type field.
 */
using UnityEngine;
using LitJson;

namespace Core.Battle.Message {
	public class AutoResultInfo : BattleMessage {
		public bool auto_flg;
	}
}
