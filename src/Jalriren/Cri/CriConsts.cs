/*
 * Holds the names and numbers the audio code hands to CRI: category strings used for per-category
 * volume, cue sheet names, enums whose int values serve as cue IDs, and voice cue name strings.
 */
using UnityEngine;

namespace Jalriren.Cri
{
	public static class CriConsts
	{
		/// <summary>
		/// CRI Category.
		/// </summary>
		public enum Category
		{
			Bgm,
			Se,
			Voice,
		};

		/// <summary>
		/// CriUtil.SetVolume passes these strings to CriAtom.SetCategoryVolume, so they have to
		/// match the category names defined in the registered ACF.
		/// </summary>
		public const string CategoryBgm = "BGM";
		public const string CategorySe = "SE";
		public const string CategoryVoice = "VOICE";
		
		#region CueSheet Name

		/// <summary>
		/// CriUiHandler.Start assigns CUE_SHEET_SE_SYSTEM as its source's cue sheet. Names given to
		/// LoadCueSheet are matched against CriManifestCueSheet.name in the manifest.
		/// </summary>
		public const string CUE_SHEET_SE_SYSTEM = "se_system";
		public const string CUE_SHEET_SE_EVENT = "se_event";
		public const string CUE_SHEET_SE_BATTLESYSTEM = "se_battlesystem";
		public const string CUE_SHEET_SE_BATTLESKILL = "se_battleskill";
		public const string CUE_SHEET_SE_JINGLE = "jingle";
		
		#endregion

		#region Cue Name
		// SE/EVENT
		public enum SeEvent
		{
			TenyuuIn,
			TenyuuOut,
			Summon01,
			KannaCutin,
			ArimitsuCutin,
			SatsukiCutin,
			ShikihimeCutin,
			BossCutin,
			
			/// <summary>
			/// BossCutin is implicitly 7 and numbering resumes at 9 here, so 8 belongs to no
			/// member. Values above this line are positional, so inserting a member before them
			/// shifts every later ID.
			/// </summary>
			SilhouetteIn = 9,
			SilhouetteOut = 10,
			Emaki = 11,
			TitleIn = 12,
			TitleOut = 13,
			
			MonsterAppear = 14,
}
		
		// SE/EVENT
		public enum SeEvent02
		{
			TenyuuIns,
			TenyuuOut,
			Summon01,
		}

		public enum Jingle
		{
			Levelup,
			Limitbrake,
			WeaponLevelup,
			Summon01,
			Summon02,
			Summon03,
			SummonStart,
			SummonAppear,
			EnhanceFailure,
			EnhanceSuccess,
			SummonStart02,
			SummonStart03,
		}

		public enum SeBattleSystem
		{
			Battlestart,
			Card01,
			Card02,
			Card03,
			SkillTap,
			SpAdd01,
			SkillCutin,
			Chain02,
			Chain03,
			Chain04,
			BossAppear,
			EnemyAppear,
			EnemyDisappear,
			Star,
			ComboSuccess,
			SkillOther,
			OpenGarden01,
		}

        #endregion
		
		public static readonly string Home01 = "01";
		public static readonly string Home02 = "02";
		public static readonly string Home03 = "03";
		public static readonly string Touch01 = "touch_01";
		public static readonly string Touch02 = "touch_02";
		public static readonly string Touch03 = "touch_03";
		public static readonly string TouchSpring01 = "spring_01";
		public static readonly string TouchChildrensDay01 = "childrens_day_01";
		public static readonly string TouchSeq101 = "touch_seq_1_01";
		public static readonly string TouchSeq102 = "touch_seq_1_02";
		public static readonly string TouchSeq103 = "touch_seq_1_03";
		public static readonly string TouchSeq201 = "touch_seq_2_01";
		public static readonly string TouchSeq202 = "touch_seq_2_02";
		public static readonly string TouchSeq301 = "touch_seq_3_01";

		public static readonly string[] homeVoiceCues =
		{
			Home01,
			Home02,
			Home03,
			TouchSpring01,
			TouchChildrensDay01,
			Touch01,
			Touch02,
			Touch03,
			TouchSeq101,
			TouchSeq201,
			TouchSeq301,
		};


		/// <summary>
		/// UI handlers cast these members to int and pass them to Play(int), so each value is a cue
		/// ID in the se_system sheet. Page is 11, and the explicit numbering jumps to 14 at
		/// NiwaCatch, leaving 12 and 13 unassigned.
		/// </summary>
		public enum SeSystem
		{
			Gamestart,
			Tap,
			Dialogue,
			Select,
			Return,
			Decide,
			Cancel,
			Change,
			Slide,
			Bar,
			Chat,
			Page,
			NiwaCatch = 14,
			NiwaPut = 15,
			NiwaClear = 16,
			Departure = 17,
			DungeonSelect = 18,
		}
	}

}
