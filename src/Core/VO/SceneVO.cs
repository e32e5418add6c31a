/*
 * One step of a story script, with enums that choose what the step does and how it is shown.
 * scene_type decides which other fields matter, and the Is...Scene properties test it. For
 * background, animation and cut-in steps, content holds the asset name, while speaker_code names
 * the illustration.
 */
using System;
using Core;
using Shared;

namespace Core.VO
{
	[Serializable]
	public class SceneVO : BaseVO
	{
		public enum SceneType
		{
			/// <summary>
			/// Every value is explicit; a serialized enum field stores the number, so changing a
			/// value changes how stored steps are read.
			/// </summary>
			Text = 0,
			Choice = 1,
			Title = 2,
			Char = 3,
			Bg = 4,
			Effect = 5,
			Anim = 6,
			CutIn = 7,
			Cover = 8,
			BGM = 9,
		}

		// ユーザーに見えているテキストを出すオブジェクトの種類を指定する
		public enum TextBgType
		{
			Char = 0,		// れいむの場合の例: れいむが喋る台詞
			Narrator = 1,	// ナレーションの場合の例: テキストに背景と文字が付く
			Enemy = 2,		// 敵キャラが喋る台詞
		}

		public enum SpeedType
		{
			Normal = 0,
			SoSlow = 1,
			Slow = 2,
			Quick = 3,
			SoQuick = 4,
			TooQuick = 5,
			Instantly = 6,
		}

		public enum CharPositionType
		{
			/// <summary>
			/// Seven slots run left to right, numbered 1 to 7 with Center at 4; there is no 0, so
			/// an unset field with the default of 0 matches no slot.
			/// </summary>
			Left1 = 1,
			Left2 = 2,
			Left3 = 3,
			Center = 4,
			Right3 = 5,
			Right2 = 6,
			Right1 = 7,
		}

		public enum CharType
		{
			FadeIn = 1,
			FadeOut = 2,
			SlideIn = 3,
			SlideOut = 4,
			Move = 5,
			Black = 6,
			Color = 7,
		}

		public enum BgPositionType
		{
			Whole = 1,
			Left = 2,
			Right = 3,
		}

		public enum BgType
		{
			FadeIn = 1,
			FadeOut = 2,
			SlideIn = 3,
			SlideOut = 4,
			LookAround = 5,
			Gray = 6,
			Color = 7,
		}

		public enum EffectType
		{
			WhiteOutSummon = 1,
			WhiteOutRelease = 2,
			WhiteOutAbsorption = 3,
		}

		public enum EffectPlayType
		{
			NormalPlay = 0,
			Start = 1,
			End = 2,
		}

		public enum CoverType
		{
			TransToBlack = 1,
			BlackToTrans = 2,
			TransToWhite = 3,
			WhiteToTrans = 4,
			TransToRed = 5,
			RedToTrans = 6,
		}

		public enum ExtraEffectType
		{
			TextShake = 1,
		}


		public int position;
		public int next_position;
		public SceneType scene_type;
		public float wait_sec_before;
		public float wait_sec_after;
		public string speaker_code;
		public TextBgType text_bg_type;
		public string name;
		public string content;
		public int choice_group;
		public SpeedType speed_type;

		public CharPositionType char_position_type;
		public CharType char_type;
		public BgPositionType bg_position_type;
		public BgType bg_type;

		public IllustrationView.FaceType emotion_type;

		public EffectType effect_type;
		public EffectPlayType effect_play_type;

		public CoverType cover_type;

		public ExtraEffectType extra_effect_type;

		public SceneCriMasterVO sound;

		/// <summary>
		/// Both chapter paths take the chapter as an argument and ignore this step's fields; for
		/// example, chapter "01" yields Assets/ServerAssets/ followed by the story_chapter path and
		/// then 01.png.
		/// </summary>
		public string chapter_path(string chapter) { return string.Format("{0}/{1}/{2}.png", "Assets/ServerAssets", AssetBundles.Paths.story_chapter, chapter); }

		public string title_path(string chapter) { return string.Format("{0}/{1}/{2}.png", "Assets/ServerAssets", AssetBundles.Paths.story_title, chapter); }

		public string illustration_path { get { return AssetBundles.Paths.illustration + this.speaker_code; } }
		
		public string char_cut_in_path { get { return AssetBundles.Paths.story_char_cut_in + this.content; } }

		public string bg_path { get { return AssetBundles.Paths.story_bg + this.content; } }

		public string anim_path { get { return AssetBundles.Paths.story_anim + this.content; } }

		/// <summary>
		/// Each Is...Scene check compares scene_type with a single value, so exactly one is true
		/// for a defined type and none is true for an undefined one.
		/// </summary>
		public bool IsTextScene { get { return this.scene_type == SceneType.Text; } }
		
		public bool IsChoiceScene { get { return this.scene_type == SceneType.Choice; } }
		
		public bool IsTitleScene { get { return this.scene_type == SceneType.Title; } }
		
		public bool IsCharScene { get { return this.scene_type == SceneType.Char; } }
		
		public bool IsBgScene { get { return this.scene_type == SceneType.Bg; } }
		
		public bool IsEffectScene { get { return this.scene_type == SceneType.Effect; } }
		
		public bool IsAnimScene { get { return this.scene_type == SceneType.Anim; } }
		
		public bool IsCutInScene { get { return this.scene_type == SceneType.CutIn; } }
		
		public bool IsCoverScene { get { return this.scene_type == SceneType.Cover; } }
		
		public bool IsBgmScene { get { return this.scene_type == SceneType.BGM; } }
	}

	/// <summary>
	/// Identifies a sound cue by its cue sheet name and its id within that sheet.
	/// </summary>
	[Serializable]
	public class SceneCriMasterVO : BaseVO
	{
		public string cuesheet;
		public int cue_id;
	}
}
