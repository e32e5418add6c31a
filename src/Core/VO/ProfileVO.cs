/*
 * Data shapes for player profile screens and related responses: a profile with its deck, greetings
 * and catalog counts, plus small results for name, comment, stamp and title changes. `ProfileVO`
 * adds a formatted last-access text and a check that compares the profile with the logged-in
 * player.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class ProfileVO : BaseVO
	{
		public PlayerVO player;
		public int last_accessed_seconds;
		public string comment;
		public bool friend_flg;
		public bool applied_flg;
		public string profile_id;
		public ProfileDeckVO deck;
		public List<GreetingVO> greetings;
		public CatalogNumVO catalog_nums;

        public string LoginAtStr { get { return last_accessed_seconds.GetLimitTimeStr(); } }
        /// <summary>
        /// True when this profile's player id equals the id of the current player in `App.core`.
        /// The `player` field must be set before this is read.
        /// </summary>
        public bool IsMine { get { return player.id == App.core.player.id; } }
    }

	[Serializable]
	public class ProfileDeckVO : BaseVO
	{
		public string name;
        public int deck_power;
        public int hp;
        public int power;
		public List<UnitVO> units;
	}

	[Serializable]
	public class ChangeNameResVO : BaseVO
	{
		public string new_name;
	}

	[Serializable]
	public class ChangeCommentResVO : BaseVO
	{
		public string comment;
	}

	[Serializable]
	public class StampsVO : BaseVO
	{
		public List<StampVO> stamps;
		public List<StampVO> recent_stamps;
	}

	[Serializable]
	public class GreetingVO : BaseVO
	{
        /// <summary>
        /// The wire values are 1 for a text greeting and 2 for a stamp greeting.
        /// </summary>
        public enum MessageType
        {
            Text = 1,
            Stamp = 2
        }


		public int id;
		public PlayerVO sender;
		public MessageType message_type;
		public string body;
		public StampVO stamp;
		public string send_at;

        /// <summary>
        /// `isStamp` is the only shown check that tells the two kinds apart, by comparing
        /// `message_type` with `Stamp` (2).
        /// </summary>
        public bool isStamp { get { return message_type == MessageType.Stamp; } }
    }

	[Serializable]
	public class CatalogNumVO : BaseVO
	{
        /// <summary>
        /// Each owned count has a matching total. For example, `unit_num` 12 with `total_unit_num`
        /// 40 means 12 of 40 units.
        /// </summary>
        public int unit_num;
        public int total_unit_num;
        public int weapon_num;
        public int total_weapon_num;
        public int story_num;
        public int total_story_num;
	}

	[Serializable]
	public class TitlesVO : BaseVO
	{
		public TitleVO title;
		public List<TitleVO> titles;
	}

	[Serializable]
	public class TitleResVO : BaseVO
	{
		public int id;
	}
}
