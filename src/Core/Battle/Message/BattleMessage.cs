/*
 * Base class for the battle message types here. It holds a type string, which is compared against
 * the MSG_TYPE constants, and a json property that serializes the object with Unity's JsonUtility.
 */
using System;
using UnityEngine;
using LitJson;

namespace Core.Battle.Message {
	[Serializable]
	public class BattleMessage {
		public const string MSG_TYPE_INIT = "init"; // バトル初期化情報
		public const string MSG_TYPE_TURN_INIT = "turn_init"; // ターン初期化情報
		public const string MSG_TYPE_PRE_ATTACK = "pre_attack";
		public const string MSG_TYPE_ENEMY_LINES = "enemy_lines"; // 敵セリフ情報
		public const string MSG_TYPE_TURN_RESULT = "turn_result"; // ターン戦闘結果情報
		public const string MSG_TYPE_DRAW_UNITS = "draw_units"; // ドロップ情報
		public const string MSG_TYPE_REGENE = "regene";
		public const string MSG_TYPE_NEXT_PLAYER = "next_player"; // 次のプレイヤー情報
		public const string MSG_TYPE_NEXT_UNITS = "next_units";
		public const string MSG_TYPE_BATTLE_RESULT = "battle_result"; // バトル結果情報
		public const string MSG_TYPE_SELECTING_UNITS = "selecting_units"; // 手札更新情報
		public const string MSG_TYPE_CHANGE_TARGET = "change_target";
		public const string MSG_TYPE_STAMP = "stamp"; // I/F追加
		public const string MSG_TYPE_SP_ABILITY_RESULT = "sp_ability_result";
		public const string MSG_TYPE_SP_ABILITY = "sp_ability";
		public const string MSG_TYPE_SP_RESULT = "sp_result";
		public const string MSG_TYPE_AUTO_RESULT = "auto_result";
		public const string MSG_TYPE_WAIT_START = "wait_start";

		/// <summary>
		/// Should hold one of the MSG_TYPE constants. Nothing in this class sets it, so it keeps
		/// whatever value the creator or deserializer gives it.
		/// </summary>
		public string type;

		/// <summary>
		/// JsonUtility serializes the runtime object, so a subclass's public fields are written as
		/// well. Properties such as this one and the constants are not written.
		/// </summary>
		public string json {
			get {
				return JsonUtility.ToJson( this );
			}
		}
	}
}
