/*
 * Serializable ability record with a field-by-field copy and lookups that turn the numeric
 * ability_type and target_type into display labels.
 */
using System;
using System.Collections.Generic;
using Core.VO;

namespace Core.VO
{
	[Serializable]
	public class AbilityVO
	{
		public int code;
		public string name;
		public string description;
		public IconType icon_type;
		public string attack_type;
		public int level;
		public int ability_type;
		public int target_type;
		public int value;
		public int times;
		public int turn;
		public int success_ratio;
		public string graphic;

		public AbilityVO ()
		{
		}

		/// <summary>
		/// Copies the listed fields from a onto this instance and returns this for chaining.
		/// Strings share references with a, and a null a throws NullReferenceException.
		/// </summary>
		public AbilityVO CopyFrom (AbilityVO a)
		{
			this.code = a.code;
			this.name = a.name;
			this.description = a.description;
			this.attack_type = a.attack_type;
			this.level = a.level;
			this.ability_type = a.ability_type;
			this.target_type = a.target_type;
			this.value = a.value;
			this.times = a.times;
			this.turn = a.turn;
			this.success_ratio = a.success_ratio;
			this.graphic = a.graphic;
			return this;
		}

		private static readonly List<string> ABILITY_TYPE_TO_STRING = new List<string> {
			"なし",
			"攻撃",
			"回復",
			"パワーアップ",
			"ダメージカット",
			"毒付与",
			"麻痺付与",
			"暗闇付与",
			"状態異常回復",
			"リジェネ",
			"攻撃ダウン",
			"防御ダウン",
			"予防"
		};

		private static readonly List<string> TARGET_TYPE_TO_STRING = new List<string> {
			"なし",
			"単体",
			"全体",
			"複数",
			"テーブル"
		};

		/// <summary>
		/// ability_type indexes the 13-entry list directly, so it must be 0 to 12 or the List
		/// indexer throws ArgumentOutOfRangeException.
		/// </summary>
		public string AbilityTypeString() {
			return ABILITY_TYPE_TO_STRING[this.ability_type];
		}

		/// <summary>
		/// Same direct lookup; target_type must be 0 to 4.
		/// </summary>
		public string TargetTypeString() {
			return TARGET_TYPE_TO_STRING[this.target_type];
		}
	}
}
