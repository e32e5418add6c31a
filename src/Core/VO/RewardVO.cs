/*
 * Describes one reward of any kind and resolves where its icon lives. icon_path dispatches on
 * content_type to each kind's own path helper, and path_map gives the asset bundle for each kind.
 * LoadAssets uses both to load every needed icon sprite once per kind. Static builders create
 * currency rewards with NullCode as their code.
 */
using System;
using System.Linq;
using Scenes;
using System.Collections;
using System.Collections.Generic;
using Shared;
using UnityEngine;

namespace Core.VO
{
	[Serializable]
	public class RewardVO : BaseVO
	{
		/// <summary>
		/// Code for rewards that have no specific entry, such as the rewards the currency builders
		/// create.
		/// </summary>
		public static int NullCode = 0;
		/// <summary>
		/// Bundle path for each reward kind, used by LoadAssets; kinds missing here, such as
		/// Bronze, Silver, Gold and ChargePoint, load no icons.
		/// </summary>
		public static readonly Dictionary<RewardType, string> path_map = new Dictionary<RewardType, string>(){
			{ Core.RewardType.Item, AssetBundles.Paths.item_icon },
			{ Core.RewardType.Weapon, AssetBundles.Paths.weapon_icon },
			{ Core.RewardType.Unit, AssetBundles.Paths.char_face_icon },
			{ Core.RewardType.Avatar, AssetBundles.Paths.char_face_icon },
			{ Core.RewardType.GardenObject, AssetBundles.Paths.garden_object_icon },
			{ Core.RewardType.GardenBackground, AssetBundles.Paths.garden_bg_icon },
			{ Core.RewardType.GardenWall, AssetBundles.Paths.garden_wall_icon },
			{ Core.RewardType.GardenFloor, AssetBundles.Paths.garden_floor_icon },
			{ Core.RewardType.Title, AssetBundles.Paths.title_icon },
			{ Core.RewardType.Stamp, AssetBundles.Paths.stamp },
			{ Core.RewardType.GardenAvatar, AssetBundles.Paths.char_chip_clothing_icon },
			{ Core.RewardType.PackItem, AssetBundles.Paths.pack_item_icon },
		};

		public RewardType content_type;
		public string name;
		public int code = NullCode;
		public int num;
		public bool get_flg;
		public RarityType rarity_type;
		public AttrType attribute_type;
		public IconType icon_type;
		public WeaponType weapon_type;
		public ItemType item_type;
		public string graphic_code;
		public int avatar_code;  // avatar判定用。unit以外のコードはユニークでないため
		public string description;

		public string icon_path {
			get
			{
				switch(this.content_type)
				{
					case RewardType.Item           : return ItemMasterVO.IconPath(this.graphic_code);
					case RewardType.Weapon         : return WeaponVO.IconPath(this.code);
					// Units use avatar_code rather than code for their face icon.
					case RewardType.Unit           : return UnitVO.FaceIconPath(this.avatar_code);
					case RewardType.Avatar         : return AvatarVO.IconPath(this.code);
					case RewardType.GardenObject   : return GardenObjectVO.IconPath(this.graphic_code);
					case RewardType.GardenBackground   : return GardenBackgroundVO.IconPath(this.graphic_code);
					case RewardType.GardenWall   : return GardenWallVO.IconPath(this.graphic_code);
					case RewardType.GardenFloor   : return GardenFloorVO.IconPath(this.graphic_code);
					case RewardType.Title          : return TitleVO.IconPath(this.code);
					case RewardType.Stamp          : return StampVO.Path(this.graphic_code);
					case RewardType.GardenAvatar   : return GardenAvatarVO.IconPath(this.code);
					case RewardType.PackItem       : return string.Format("{0}/{1}/{2}.png", "Assets/ServerAssets", AssetBundles.Paths.pack_item_icon, this.graphic_code);
					case RewardType.Bronze         : return string.Empty;
					case RewardType.Silver         : return string.Empty;
					case RewardType.Gold           : return string.Empty;
					case RewardType.ChargePoint    : return string.Empty;
					default:
						// Unknown kinds log an error and return an empty path instead of throwing.
						Debug.LogError("unknown reward_type:" + this.content_type);
						return string.Empty;
				}
			}
		}

		public static IEnumerator LoadAssets(SceneAssets assets, List<RewardVO> all_rewards)
		{
			// Groups icon paths by content_type, so each bundle gets one load request with its
			// paths de-duplicated; for example, three Items that share a graphic_code become one
			// path. Each load is yielded in turn, so callers run this as a coroutine.
			foreach (var names in all_rewards.GroupBy(r => r.content_type, r => r.icon_path))
			{
				if (! path_map.ContainsKey(names.Key)) { continue; }
				yield return assets.LoadAssetsFromBundleIfNotExisted(path_map[names.Key], names.Distinct().ToList(), typeof(Sprite), null);
			}
		}

		public static RewardVO Build(RewardType type, int code, int num, string name, RarityType rarityType=RarityType.None)
		{
			var vo = new RewardVO();
			vo.content_type = type;
			vo.code = code;
			vo.num = num;
			vo.name = name;
			vo.rarity_type = rarityType;
			return vo;
		}

		public static RewardVO BuildBronze(int num)
		{
			return Build(RewardType.Bronze, NullCode, num, "文", RarityType.None);
		}

		public static RewardVO BuildSilver(int num)
		{
			return Build(RewardType.Silver, NullCode, num, "銀", RarityType.None);
		}

		public static RewardVO BuildGold(int num)
		{
			return Build(RewardType.Gold, NullCode, num, "金", RarityType.None);
		}

		public static RewardVO BuildChargePoint(int num)
		{
			return Build(RewardType.ChargePoint, NullCode, num, "神力石", RarityType.None);
		}

		/// <summary>
		/// Uses the full-width × with no spaces, unlike the " x " format in ResourceConsumeVO.
		/// </summary>
		public string GetNameWithNum()
		{
			return this.name + "×" + this.num;
		}

		/// <summary>
		/// A reward with content_type None counts as empty, whatever its code.
		/// </summary>
		public bool IsNull()
		{
			return this.content_type == RewardType.None;
		}

		public bool IsUnitPiece()
		{
			return this.content_type == RewardType.Item && this.item_type == ItemType.UnitPiece;
		}

		public RewardVO Clone()
		{
			// Every field is a value type or an immutable string, so changing a field on the copy
			// leaves the original untouched; ResourceConsumeVO clones the reward before splitting
			// charge points.
			return (RewardVO)this.MemberwiseClone();
		}
	}
}
