using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
	/// <summary>
	/// A story with its scenes. As the player's story progress it also says which menu buttons
	/// are open.
	/// </summary>
	[Serializable]
	public class StoryVO : BaseVO
	{
		public int code;
		public string title;
		public string chapter;
		public int position;
		public List<SceneVO> scenes;

		public bool achievement_button;
		public bool catalog_button;
		public bool chat_button;
		public bool config_button;
		public bool deck_button;
		public bool dungeon_button;
		public bool friend_button;
		public bool garden_button;
		public bool info_button;
		public bool item_button;
		public bool login_bonus_button;
		public bool present_button;
		public bool profile_button;
		public bool raid_button;
		public bool shop_button;
		public bool summon_button;
		public bool unit_button;
		public bool weapon_button;

		/// <summary>
		/// The scenes played together from position: the scene there alone, or with every scene
		/// of its choice_group. Returns an empty list when no scene has that position.
		/// </summary>
		public List<SceneVO> NextScenes(int position)
		{
			var results = new List<SceneVO>();
			SceneVO scene = scenes.FirstOrDefault(s => s.position == position);
			if (scene == null)
			{
				return results;
			}
			if (scene.choice_group == 0)
			{
				results.Add(scene);
				return results;
			}
			return scenes.Where(s => s.choice_group == scene.choice_group).ToList();
		}

		// Each list below is distinct, so every asset is requested once.
		public List<string> IllustrationAssetNames
		{
			get { return scenes.Where(s => s.IsCharScene).Select(s => s.illustration_path).Distinct().ToList(); }
		}

		public List<string> BgAssetNames
		{
			get { return scenes.Where(s => s.IsBgScene).Select(s => s.bg_path).Distinct().ToList(); }
		}

		public List<string> AnimAssetNames
		{
			get { return scenes.Where(s => s.IsAnimScene).Select(s => s.anim_path).Distinct().ToList(); }
		}

		public List<string> CharCutIntNames
		{
			get { return scenes.Where(s => s.IsCutInScene).Select(s => s.char_cut_in_path).Distinct().ToList(); }
		}

		/// <summary>
		/// Chapter and title images are named by chapter and are needed only with a title scene.
		/// </summary>
		public List<string> ChapterAssetNames
		{
			get { return scenes.Where(s => s.IsTitleScene).Select(s => s.chapter_path(chapter)).Distinct().ToList(); }
		}

		public List<string> TitleAssetNames
		{
			get { return scenes.Where(s => s.IsTitleScene).Select(s => s.title_path(chapter)).Distinct().ToList(); }
		}
	}
}
