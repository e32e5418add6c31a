/*
 * Serializable catalogue records for stories, units, weapons and enemies; enemy entries derive
 * their asset paths from graphic.
 */
using System.Collections.Generic;

namespace Core.VO
{
	[System.Serializable]
	public class StoryCatalogVO : BaseVO
	{
		public int code;
		public string title;
		public int story_type;
		public int position;
		public int unit_code;
	}

	[System.Serializable]
	public class CatalogVO : BaseVO
	{
		public UnitCatalogVO unitCatalog;
		public WeaponCatalogVO weaponCatalog;
	}

	[System.Serializable]
	public class UnitCatalogVO : BaseVO
	{
		public List<UnitVO> units;
	}

	[System.Serializable]
	public class WeaponCatalogVO : BaseVO
	{
		public List<WeaponVO> weapons;
	}

	[System.Serializable]
	public class EnemyCatalogVO : BaseVO
	{
		public RegionVO region;
		public List<EnemyCatalogDetailVO> catalogs;
	}

	[System.Serializable]
	public class EnemyCatalogDetailVO : BaseVO
	{
		public int code;
		public CatalogEnemyUnitVO enemy_unit;
		public string graphic;
		public string description;
		public List<DungeonVO> dungeons;
		public List<RewardVO> drop_rewards;
		public int num;
		public CatalogEnemyRewardStatus status;
		public List<CatalogDefeatRewardVO> rewards;

		/// <summary>
		/// Joins Paths.illustration, "e_" and graphic with no separator or extension, so graphic
		/// "12" yields Paths.illustration directly followed by e_12.
		/// </summary>
		public string illustration_path {
			get {
				return AssetBundles.Paths.illustration + "e_" + graphic;
			}
		}

		/// <summary>
		/// Builds "Assets/ServerAssets/{enemy_face_icon}/e_{graphic}.png", adding the slashes and
		/// the .png that illustration_path leaves out; graphic "12" ends in /e_12.png.
		/// </summary>
		public string face_icon_path {
			get{
				return string.Format ("{0}/{1}/e_{2}.png", "Assets/ServerAssets", AssetBundles.Paths.enemy_face_icon, graphic);
			}
		}
	}

	[System.Serializable]
	public class CatalogEnemyUnitVO : BaseVO
	{
		public int code;
		public string name;
	}

	[System.Serializable]
	public class CatalogDefeatRewardVO : BaseVO
	{
		public int code;
		public int require_num;
		public CatalogDefeatStatus status;
		public RewardVO reward;
	}
}
