using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
	/// <summary>
	/// The player's current tutorial step; code 0 means none is left.
	/// </summary>
	[Serializable]
	public class TutorialVO : BaseVO
	{
		public enum TutorialType
		{
			Story,
			Battle,
			Function,
		}

		public int code;
		public TutorialType tutorial_type;
		public int story_code;
		public int dungeon_code;
		public List<string> graphics; // 解説図チュートリアル画像アセット名

		/// <summary>
		/// Same prefix as SceneHelpsVO.graphic_paths; throws if graphics is null.
		/// </summary>
		public List<string> graphic_paths
		{
			get
			{
				return graphics.Select(s => AssetBundles.Paths.tutorlal_image + s).ToList();
			}
		}

		public bool isInBattleTutorial { get { return tutorial_type == TutorialType.Battle; } }

		/// <summary>
		/// A function step is played at home, so home may open before the tutorial ends.
		/// </summary>
		public bool isInHome { get { return tutorial_type == TutorialType.Function; } }
	}
}
