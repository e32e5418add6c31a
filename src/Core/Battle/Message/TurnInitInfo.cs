/*
 * Turn start message and its parts: hp, buffs, debuffs and hands for each player, hp and effects
 * for each enemy, combo progress and the active field effects. The buff and debuff records each
 * pair a type with valid_until, and their constructors need both values. FieldEffect.Description
 * builds a Japanese sentence from the attribute names, then the weapon names, then the target
 * kind, then the text from BattleExtensions.GetBuffInfo, and ends it with "！".
 */
using System;
using System.Collections.Generic;

namespace Core.Battle.Message {
	[Serializable]
	public class TurnInitInfo : BattleMessage {
		public int turn;
		public List<TurnInitPlayer> players;
		public List<TurnInitEnemy> enemies;
		public int wave; // フロントで敵の配置を入れ替える
		public bool combo_flg;
		public List<Combo> combo;
		public int field_death_rest_turn;
		public List<FieldEffect> field_effects;
	}

	[Serializable]
	public class TurnInitPlayer {
		public int hp;
		public int id; // 式姫ID
		public int order; // 配置順：0~2
		public bool npc_flg;
		public int sp;
		public List<BuffInfo> buffs;
		public List<DebuffInfo> debuffs;
		public List<Hand> hands;
		public int target_id; // 初期ターゲット
	}

	[Serializable]
	public class TurnInitEnemy {
		public int hp;
		public int id;
		public List<BuffInfo> buffs;
		public List<DebuffInfo> debuffs;
	}
		
	[Serializable]
	public class BuffInfo {
		public BuffType type;
		public int valid_until;

		public BuffInfo( BuffType type, int valid_until ) {
			this.type = type;
			this.valid_until = valid_until;
		}
	}

	[Serializable]
	public class DebuffInfo {
		public DebuffType type;
		public int valid_until;

		public DebuffInfo( DebuffType type, int valid_until ) {
			this.type = type;
			this.valid_until = valid_until;
		}
	}

	[Serializable]
	public class Hand {
		public int id;
		public int sp; // I/F追加 このカードのSP値
	}

	[Serializable]
	public class Combo {
		public WeaponType weapon_type;
		public int require_num;
		public int num;
	}

	[Serializable]
	public class ComboCompleteBonus {
		public int player_id;
		public int sp;
		public int amount;
	}

	[Serializable]
	public class FieldEffect { // 現在進行しているフィールド効果
		public UnitType target_type; // 効果対象
		public BuffType effect_type; // 効果内容
		public int val; // 効果値
		public List<AttrType> attr_cond_types; // 属性条件
		public List<WeaponType> weapon_cond_types; // 武器条件

		public string Description {
			get {
				var str = string.Empty;
				// Throws if attr_cond_types is null. Names are joined with "・". A value other than
				// Red, Blue or Green adds no name, but its separator is still written. Example:
				// Red and Blue give "赤・青属性の".
				if ( attr_cond_types.Count > 0 ) {
					for ( int i = 0; i < attr_cond_types.Count; i++ ) {
						if ( i > 0 )
							str += "・";

						switch ( attr_cond_types[i] ) {
						case AttrType.Red:
							str += "赤";
							break;
						case AttrType.Blue:
							str += "青";
							break;
						case AttrType.Green:
							str += "緑";
							break;
						}
					}
					str += "属性の";
				}

				// An empty condition list adds nothing, so with no conditions at all the text
				// starts at the target kind.
				if ( weapon_cond_types.Count > 0 ) {
					for ( int i = 0; i < weapon_cond_types.Count; i++ ) {
						if ( i > 0 )
							str += "・";

						switch ( weapon_cond_types[i] ) {
						case WeaponType.Sword:
							str += "刀";
							break;
						case WeaponType.Spear:
							str += "槍";
							break;
						case WeaponType.Axe:
							str += "斧";
							break;
						case WeaponType.Bow:
							str += "弓";
							break;
						case WeaponType.Magic:
							str += "術";
							break;
						case WeaponType.Heal:
							str += "回復";
							break;
						}
					}
					str += "の";
				}

				// Example: weapon Sword only with target Ally gives "刀の式姫の" before the buff text.
				// UnitType.None writes both target labels, joined by "・".
				switch ( target_type ) {
				case UnitType.None:
					str += "式姫・敵の";
					break;
				case UnitType.Ally:
					str += "式姫の";
					break;
				case UnitType.Enemy:
					str += "敵の";
					break;
				}

				str += Scenes.Battle.BattleExtensions.GetBuffInfo( effect_type );
				str += "！";

				// Each read of Description writes the built text to the Unity log.
				UnityEngine.Debug.Log( str );

				return str;
			}
		}
	}
}
