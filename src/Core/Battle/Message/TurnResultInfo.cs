/*
 * Turn result message and the action records nested inside it. Each UnitAction holds SubActions,
 * each SubAction holds one ActionResult, and each ActionResult lists the attacks, heals, buffs,
 * debuffs and other effects. The effect records derive from Ability, which names the target by
 * target_type and id. ally_actions and enemy_actions split actions by unit_type and sort each side
 * by order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Battle;

namespace Core.Battle.Message {
	[Serializable]
	public class TurnResultInfo : BattleMessage {
		public int turn;
		public List<PlayerUnit> players;
		public List<UnitAction> actions;
		public List<Regene> regenes;
		public List<Poison> poisons;
		public List<Meditation> meditations;
		public List<SpDot> sp_dots;
		public SpCooperation sp_cooperation; // I/F追加 S.P.協力攻撃情報
		public List<Combo> combo;
		public List<ComboCompleteBonus> combo_complete_bonuses;
		public List<SpSlitName> sp_split_names;

		public IEnumerable<UnitAction> ally_actions {
			get {
				// Both properties are lazy and stable: filtering and sorting run again on each
				// enumeration, equal orders keep the order they arrived in, and a unit of any
				// other unit_type appears in neither list.
				return actions.Where( a => a.unit_type == UnitType.Ally ).OrderBy( a => a.order );
			}
		}

		public IEnumerable<UnitAction> enemy_actions {
			get {
				return actions.Where( a => a.unit_type == UnitType.Enemy ).OrderBy( a => a.order );
			}
		}
	}

	[Serializable]
	public class UnitAction {
		public int player_id; // 式姫限定
		public UnitType unit_type;
		public int id;
		public List<SubAction> actions;
		public bool sp_ability_flg;
		public string name; // 名前
		public string serif; // セリフ
		public int order;
	}

	[Serializable]
	public class SubAction {
		public ActionType action_type;
		public string graphic;
		public ActionResult result;

		public string graphic_prefab_path {
			get {
				// Example: graphic "fire" gives "Assets/ServerAssets/", then Paths.battle_effect,
				// then "/fire.prefab".
				return string.Format( "{0}/{1}/{2}.prefab", "Assets/ServerAssets", AssetBundles.Paths.battle_effect, graphic );
			}
		}
	}

	[Serializable]
	public class ActionResult {
		public TargetRange target_range; // I/F追加
		public List<Attack> attacks;
		public List<Heal> heals;
		public List<Buff> buffs;
		public List<Debuff> debuffs;
		public List<Dispel> dispels;
		public List<Cure> cures;
		public List<Protect> protects;
		public List<Meditation> meditations;
		public List<SpDot> sp_dots;
	}
    
	[Serializable]
	public class SpSlitName {
		public int unit_id;
		public int order;
		public int index;
		public string sp_split_name;
	}

	[Serializable]
	public class Ability {
		public TargetType target_type;
		public int id;
	}

	[Serializable]
	public class Attack : Ability { // 式姫用攻撃
		public int hp;
		/// <summary>
		/// Can hold several DamageInfo entries, each with its own damage and critical flag.
		/// </summary>
		public List<DamageInfo> damages; // ダメージ情報リスト
		public bool over_kill; // I/F追加 S.P.限定オーバーキルフラグ
	}

	[Serializable]
	public class DamageInfo {
		public int damage;
		public bool critical_flg;

		public DamageInfo( int damage, bool critical_flg ) {
			this.damage = damage;
			this.critical_flg = critical_flg;
		}
	}
		
	[Serializable]
	public class Heal : Ability {
		public int hp;
		public int amount;
	}

	[Serializable]
	public class Buff : Ability {
		public BuffType buff_type;
		public int valid_until;
	}

	[Serializable]
	public class Debuff : Ability {
		public DebuffType debuff_type;
		public int valid_until;
		public bool success_flg; // I/F追加
		public bool protected_flg; // I/F追加
	}

	[Serializable]
	public class Cure : Ability {
		/// <summary>
		/// Nests Debuff records of the same type that ActionResult lists directly.
		/// </summary>
		public List<Debuff> debuffs;
	}

	[Serializable]
	public class Dispel : Ability {
	}

	[Serializable]
	public class Poison : Ability {
		public int hp;
		public int damage;
	}

	[Serializable]
	public class Protect : Ability {
	}

	[Serializable]
	public class SpCooperation {
		public List<int> unit_ids; // I/F追加 S.P.協力参加ユニットのID(式姫：unitID / 敵：enemyID)
		public List<SpDamageInfo> damages; // S.P.協力式姫攻撃ダメージ情報

		/// <summary>
		/// True when at least one unit id is present; throws if unit_ids is null.
		/// </summary>
		public bool isEnable {
			get {
				return unit_ids.Any();
			}
		}
	}

	[Serializable]
	public class SpDamageInfo {
		public int enemy_id; // 敵ユニットID
		public int hp; // ユニットHP（ダメージ反映後のHP）
		public int damage; // ダメージ
	}
		
	/// <summary>
	/// Meditation and SpDot have the same shape (player id, sp and amount). Both appear at turn
	/// level and inside ActionResult.
	/// </summary>
	[Serializable]
	public class Meditation {
		public int player_id;
		public int sp;
		public int amount;
	}

	[Serializable]
	public class SpDot {
		public int player_id;
		public int sp;
		public int amount;
	}
}
