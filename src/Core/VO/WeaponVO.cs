using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class WeaponVO : BaseVO
	{
		public int id;
		public int code;
		public string name;
		public string description;
		public int level;
		public int max_level;
		public int exp;
		public int exp_to_combine;
		public int hp;
		public int power;
		public int rarity_type;
		public WeaponType weapon_type;
		public int enhance_rank;
		public int max_enhance_rank;
		public int after_enhance_rank;
		public int after_enhance_hp;
		public int after_enhance_power;
		public int enhance_hp_ratio;
		public int enhance_power_ratio;
		public bool can_enhance;
		public int evolved_num;
		public int max_evolve_num;
		/// <summary>
		/// Max level for each evolve count, indexed by evolved_num.
		/// </summary>
		public List<int> evolve_max_levels;
		public int exchange_bronze;
		public int exchange_silver;
		public int exchange_gold;
		public bool get_flg;
		public bool locked;
		public bool in_deck;
		public string skill_name;
		public string skill_description;

		public string icon_path { get { return IconPath(code); } }

		/// <summary>
		/// Sort key: 1 when equipped in a deck, 0 otherwise.
		/// </summary>
		public int inDeckInt { get { return in_deck ? 1 : 0; } }

		public bool IsMaxLevel { get { return level >= max_level; } }

		public bool IsMaxEvolve { get { return evolved_num >= max_evolve_num; } }

		public bool IsMaxEnhanceRank { get { return enhance_rank >= max_enhance_rank; } }

		/// <summary>
		/// At max level a same-code material can still evolve it, so only max level and max
		/// evolve together stop a combine.
		/// </summary>
		public bool isCombinable { get { return !(IsMaxLevel && IsMaxEvolve); } }

		public static string IconPath (int code)
		{
			return string.Format ("{0}/{1}/w_{2}.png", "Assets/ServerAssets", AssetBundles.Paths.weapon_icon, code);
		}
	}
}
