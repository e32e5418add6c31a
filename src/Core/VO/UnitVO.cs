/*
 * Holds one unit's data: stats, rarity, deck status, abilities, avatars and episodes. The path
 * properties pass either the worn avatar's code or the unit's own code to static builders. Those
 * builders either join a folder from AssetBundles.Paths with "c_" and the code, or hand a bundle
 * folder and code to BundleAssetPath, which returns a full .png path under Assets/ServerAssets.
 * Because the builders are static, callers can get a path from a code alone, without a UnitVO.
 */
using System;
using System.Collections.Generic;
using AssetBundles;

namespace Core.VO
{
	[Serializable]
	public class UnitVO : BaseVO
	{
		public int id;
		public int code;
		public string name;
		public string comment;
		public string description;
		public string catalog_speech;
		public int level;
		public int max_level;
		public int exp;
		public int next_exp;
		public UnitHpVO hp;
		public UnitPowerVO power;
		public AttrTypesVO defence;
		public int total_hp;
		public int total_power;
		public int sp_min;
		public int sp_max;
		public RarityType rarity_type;
		public RarityType max_rarity_type;
		public RarityType after_rarity_type;
		public int after_evolve_max_level;
		public bool can_evolve;
		public AttrType attribute_type;
		public WeaponType weapon_type;
		public IconType icon_type;
		public DeckStatus deck_status;
		public bool get_flg;
		public AvatarVO avatar;
		public List<AvatarVO> avatars;
		public TitleVO title;
		public UnitAbilityVO battle_ability;
		public UnitAbilityVO sp_battle_ability;
		public UnitAbilityVO support_ability;
		public List<EpisodeVO> episodes;

		/// <summary>
		/// Face, illustration and chip follow the avatar worn; the names follow the unit code.
		/// </summary>
		public string face_icon_path { get { return FaceIconPath(avatar.code); } }

		/// <summary>
		/// Like face_icon_path and chip_path, this reads avatar.code, so it throws
		/// NullReferenceException while avatar is null.
		/// </summary>
		public string illustration_path { get { return IllustrationPath(avatar.code); } }

		public string chip_path { get { return ChipPath(avatar.code); } }

		public string summon_name_path { get { return SummonNamePath(code); } }

		/// <summary>
		/// Sort key: 2 in the main team, 1 in the sub team, 0 otherwise.
		/// </summary>
		public int inDeckInt {
			get {
				// Any other status, including values not named in the enum, falls through to 0.
				switch (deck_status) {
					case DeckStatus.MainUnit: return 2;
					case DeckStatus.SubUnit: return 1;
					default: return 0;
				}
			}
		}

		/// <summary>
		/// Uses &gt;= so a level above the cap still counts as max rather than slipping past an
		/// equality check.
		/// </summary>
		public bool IsMaxLevel { get { return level >= max_level; } }

		/// <summary>
		/// Compares RarityType by its underlying numbers, so it depends on higher rarities having
		/// larger enum values.
		/// </summary>
		public bool IsMaxEvolve { get { return rarity_type >= max_rarity_type; } }

		// Folder assets: the folder joined to "c_" and the code, e.g. "illustration/c_12".
		public static string IllustrationPath (int avatarCode)
		{
			return Paths.illustration + "c_" + avatarCode;
		}

		public static string ChipPath (int avatarCode)
		{
			return Paths.char_chip + "c_" + avatarCode;
		}

		public static string ChipBodyPath (int code)
		{
			return Paths.char_chip_body + "c_" + code;
		}

		public static string ChipClothingPath (int avatarCode, UnitShapeType shapeType)
		{
			// The shape type is appended as its number after a second underscore, e.g. avatar 12
			// with a shape of value 3 ends in "c_12_3".
			return Paths.char_chip_clothing + "c_" + avatarCode + "_" + (int)shapeType;
		}

		// Bundle assets: a full asset path with the extension, e.g.
		// "Assets/ServerAssets/char_face_icon/c_12.png".
		public static string FaceIconPath (int avatarCode)
		{
			return BundleAssetPath (Paths.char_face_icon, avatarCode);
		}

		public static string SummonNamePath (int code)
		{
			return BundleAssetPath (Paths.char_summon_name, code);
		}

		public static string SpSkillNamePath (int code)
		{
			return BundleAssetPath (Paths.char_sp_skill_name, code);
		}

		public static string ChipIconPath (int avatarCode)
		{
			return BundleAssetPath (Paths.char_chip_icon, avatarCode);
		}

		public static string ChipClothigIconPath (int avatarCode)
		{
			return BundleAssetPath (Paths.char_chip_clothing_icon, avatarCode);
		}

		static string BundleAssetPath (string bundle, int code)
		{
			// Every bundle-asset builder in this class goes through here, so changing the root or
			// the extension moves all of them at once.
			return string.Format ("{0}/{1}/c_{2}.png", "Assets/ServerAssets", bundle, code);
		}
	}

	/// <summary>
	/// The server's hit-point breakdown: base, total and bless bonus.
	/// </summary>
	[Serializable]
	public class UnitHpVO : BaseVO
	{
		public int base_hp;
		public int total_hp;
		public int bless_bonus_hp;
	}

	/// <summary>
	/// The server's power breakdown: base, total and bless bonus.
	/// </summary>
	[Serializable]
	public class UnitPowerVO : BaseVO
	{
		public int base_power;
		public int total_power;
		public int bless_bonus_power;
	}
}
