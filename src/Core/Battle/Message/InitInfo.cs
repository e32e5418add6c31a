/*
 * Battle start message holding players, enemies, turn and wave counters, stamps, background and
 * music names, and helpers over them. The background path properties put Paths.battle_bg in front
 * of the stored names. The ally helpers search inside each player's units list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;
using AssetBundles;

namespace Core.Battle.Message {
	[Serializable]
	[ExecuteInEditMode]
	public class InitInfo : BattleMessage {
		public List<Battle.PlayerUnit> players;
		public List<EnemyUnit> enemies;
		public int turn;
		public int wave; // 現在ウェーブ
		public int wave_num; // ウェーブ数
		public SpPoints sp_points;
		public List<Stamp> stamps; // 敵専用スタンプ情報
		public List<Stamp> recent_stamps; // 最近使用されたスタンプ
		public string normal_bg_graphic; // 背景画像
		public string boss_bg_graphic; // ボス戦背景画像
		public string normal_bgm; // BGM I/F追加
		public string boss_bgm; // BGM I/F追加
		public bool boss_flg;

		public string normalBgPath {
			get {
				return Paths.battle_bg + normal_bg_graphic;
			}
		}

		public string bossBgPath {
			get {
				return Paths.battle_bg + boss_bg_graphic;
			}
		}

		/// <summary>
		/// Flattens the units player by player, in list order. It is lazy, so players is read only
		/// when the result is enumerated, and it throws if players or any units list is null.
		/// </summary>
		public IEnumerable<AllyUnit> allAllyUnits {
			get {
				return players.SelectMany( p => p.units );
			}
		}

		/// <summary>
		/// Returns the first unit whose id matches, scanning in flattened order, or null when none
		/// matches.
		/// </summary>
		public AllyUnit FindAllyUnitByID( int id ) {
			return allAllyUnits.FirstOrDefault( allyUnit => allyUnit.id == id );
		}
	}
}
