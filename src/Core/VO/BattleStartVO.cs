/*
 * Serializable battle start record; ws_url appends the battle id and the current player's id to
 * server as query parameters.
 */
using System;
using Core.VO;

namespace Core.VO
{
	[Serializable]
	public class BattleStartVO : BaseVO
	{
		public int id;
		public string server;
		public BATTLE_TYPE battle_type;
		public string region_name; // シングルバトルの場合は入力されない
		public string dungeon_name; // シングルバトルの場合は入力されない

		/// <summary>
		/// Reads App.core.player, so the player must already be loaded; id 5 and player id 7 give
		/// server + "?battle_id=5&amp;player_id=7".
		/// </summary>
		public string ws_url {
			get {
				return this.server + "?battle_id=" + this.id + "&player_id=" + App.core.player.id;
			}
		}

		public bool IsSolo {
			get {
				return this.battle_type == BATTLE_TYPE.SOLO;
			}
		}

		public bool IsRaid {
			get {
				return this.battle_type == BATTLE_TYPE.RAID;
			}
		}
	}
}
