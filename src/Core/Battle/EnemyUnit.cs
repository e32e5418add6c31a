/*
 * Serializable enemy record with two path helpers and fixed layout tables. Both path properties
 * put "e_" in front of graphic, and only graphic_path also adds the Paths.enemy_chip folder. In
 * the static pos and infoPos tables, entry k holds k+1 positions, so entry 0 covers one enemy and
 * entry 2 covers three.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Battle.Message;
using AssetBundles;

namespace Core.Battle {
	[Serializable]
	public class EnemyUnit {
		public string name;
		public int id;
		public int code; // I/F追加
		public int hp;
		public int max_hp;
		public string graphic;
		public AttrType attribute_type;
		public List<BuffInfo> buffs;
		public List<DebuffInfo> debuffs;
		public List<string> action_graphics; // I/F追加 攻撃時表示するキャラクター画像
		public bool boss_flg;

		public string graphic_path {
			get {
				// Example: graphic "12" gives Paths.enemy_chip followed by "e_12".
				return Paths.enemy_chip + "e_" + graphic;
			}
		}

		public string face_icon_path {
			get {
				return "e_" + graphic;
			}
		}

		private static readonly List<Vector2> pos1 = new List<Vector2>() {
			new Vector2(-0.5f, -1f)
		};

		private static readonly List<Vector2> pos2 = new List<Vector2>() {
			new Vector2(-2.5f, -1f),
			new Vector2(1.5f, -1f)
		};

		/// <summary>
		/// The third slot lies between the first two on x, so with three enemies the third one sits
		/// in the middle, not at an end.
		/// </summary>
		private static readonly List<Vector2> pos3 = new List<Vector2>() {
			new Vector2(-3.5f, -1f),
			new Vector2(2.5f, -1f),
			new Vector2(-0.5f, -1f)
		};

		public static readonly List<List<Vector2>> pos = new List<List<Vector2>>() {
			pos1,
			pos2,
			pos3
		};

		private static readonly List<Vector2> infoPos1 = new List<Vector2>() {
			new Vector2(0f, -124f)
		};

		private static readonly List<Vector2> infoPos2 = new List<Vector2>() {
			new Vector2(-265f, -124f),
			new Vector2(265f, -124f)
		};

		/// <summary>
		/// Here the third slot moves up to y 130, while the first two share y -124.
		/// </summary>
		private static readonly List<Vector2> infoPos3 = new List<Vector2>() {
			new Vector2(-265f, -124f),
			new Vector2(265f, -124f),
			new Vector2(0f, 130f)
		};

		public static readonly List<List<Vector2>> infoPos = new List<List<Vector2>>() {
			infoPos1,
			infoPos2,
			infoPos3
		};
	}
}
