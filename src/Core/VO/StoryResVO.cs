using System;

namespace Core.VO
{
	/// <summary>
	/// [POST]  ストーリー詳細
	/// </summary>
	[Serializable]
	public class StoryResVO : BaseVO
	{
		public StoryVO story;
		/// <summary>
		/// Tells the caller whether the story may be skipped.
		/// </summary>
		public bool skip_flg;
	}

	/// <summary>
	/// [POST]  ストーリー終了
	/// </summary>
	[Serializable]
	public class AddStoryResVO : BaseVO
	{
		public PlayerVO player;
	}
}
