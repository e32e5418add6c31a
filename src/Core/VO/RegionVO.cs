/*
 * Serializable region records, each with its stories, flags and achievement counts, plus helpers
 * for asset paths and region category checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.VO
{
	[Serializable]
	public class RegionsVO : BaseVO
	{
		public List<RegionVO> regions;
	}

	[Serializable]
	public class RegionVO : BaseVO
	{
		public int code;
		public string chapter;
		public string name;
		public int position;
		public string graphic_code;
		public bool new_flg;
		public bool clear_flg;
		public bool selectable_flg;
		public RegionType region_type;
		public List<StoryVO> stories;

		public bool show_reward;
		public string reward_name;
		public int achievement_count;
		public int max_achievement_count;
		public bool achievement_flg;
		public bool complete_flg;

		/// <summary>
		/// Copies only code, name and position into this instance and returns it for chaining;
		/// every other field keeps its current value.
		/// </summary>
		public RegionVO CopyFrom(RegionVO r) {
			this.code = r.code;
			this.name = r.name;
			this.position = r.position;
			return this;
		}

		public string thumb_path { get { return AssetBundles.Paths.region_thumb + this.graphic_code; } }
		
		public string image_path { get { return AssetBundles.Paths.region_image + this.graphic_code; } }

		public bool isMainRegionType
		{
			get
			{
				// Shikihime regions count as main regions alongside Main.
				return region_type == RegionType.Main ||  region_type == RegionType.Shikihime;
			}
		}

		public bool isEventRegionType
		{
			get
			{
				return region_type == RegionType.Event;
			}
		}
	}
}
