/*
 * Final battle outcome message with a turn number and a result string.
 */
using System;
using UnityEngine;
using LitJson;

namespace Core.Battle.Message {
	[Serializable]
	public class BattleResultInfo : BattleMessage {
		public int turn;
		public string result;

		/// <summary>
		/// Only the exact string "win" gives true; "lose" or any other value gives false.
		/// </summary>
		public bool isWinner {
			get {
				return result == "win";
			}
		}

		/// <summary>
		/// Both factories set only result, so type stays null and turn stays 0.
		/// </summary>
		public static BattleResultInfo CreateWin() {
			return new BattleResultInfo() {
				result = "win"
			};
		}

		public static BattleResultInfo CreateLose() {
			return new BattleResultInfo() {
				result = "lose"
			};
		}
	}
}
