using System;
using System.Collections.Generic;

namespace Core.VO
{
	/// <summary>
	/// One custom (training) of a unit. Grid customs sit at row and column, both from 1.
	/// </summary>
	[Serializable]
	public class UnitCustomMasterVO : BaseVO
	{
		public int code;
		public string name;
		public CustomType custom_type;
		public int row;
		public int column;
		public CustomBranchType line_type;
		public bool show_custom;
		public bool can_custom;
		public bool has_custom;
		public ConditionType unsutisfied_condition_type;
		public List<CustomConditionVO> conditions;
		public List<ItemVO> require_items;
		public CurrencyVO require_currency;
		public AvatarVO avatar;
		public TitleVO title;
		public UnitAbilityVO battle_ability;
		public PowerUpType power_up_type;
		public int hp_value;
		public int power_value;
		public int sp_min_value;
		public int sp_max_value;
		public int defense_red_value;
		public int defense_blue_value;
		public int defense_green_value;
		public int critical_ratio_value;
		public int critical_damage_value;

		/// <summary>
		/// Customs outside the grid (row 0) are shown as special buttons.
		/// </summary>
		public bool isSpecialCustom { get { return row == 0; } }
	}
}
