/*
 * Serializable battle result payload covering the player's rank change, unit rewards, drops, the
 * garden reward, friend candidates and dungeon achievements, plus the scene to open afterwards.
 * The derived properties read nested records directly, so player with before and after, and
 * garden_reward, must be present before they are used. LoadNextScene picks the scene loader from
 * after_scene_type.
 */
using System;
using System.Collections.Generic;
using Core.VO;
using Scenes.Home;
using Scenes.Dungeon;
using Scenes.Deck;
using Scenes.Gacha;
using Scenes.Garden;

namespace Core.VO
{
	[Serializable]
	public class BattleResultVO : BaseVO
	{
		public NpcVO navi;
		public BattleResultPlayerVO player;
		public List<BattleResultUnitVO> units;
		public List<RewardVO> drops;
		public RewardVO clear_reward;
		public GardenRewardVO garden_reward;
		public RewardVO bronze;
		public RewardVO silver;
		public List<BattleResultFriendVO> candidate_friends;
		public int friend_num;
		public int max_friend_num;
		public int story_code;
		public AfterDungeonSceneType after_scene_type;
		/// <summary>
		/// Values are fixed explicitly because JsonUtility stores enums as integers; renumbering
		/// would change how incoming results are read.
		/// </summary>
		public enum AfterDungeonSceneType {
			DungeonList = 0,
			RegionList = 1,
			HomeScene = 2,
			DeckScene = 3,
			GachaScene = 4,
			GardenScene = 5,
			DownLoadScene = 6
		}
		public bool can_retry_flg;      // リトライ可能であるか
		public int dungeon_code;		// ダンジョンコード
		public List<DungeonAchievementVO> dungeon_achievements;	// ダンジョン達成条件
		public DungeonAchievementRewardVO dungeon_achievement_reward; // ダンジョン達成報酬
		public bool dungeon_skip_flg;   // スキップ可能か
		public int current_deck_id;		// 出撃中のデッキID
		public ItemVO dungeon_skip_ticket; // スキップ券

		/// <summary>
		/// True only when the rank rose, e.g. before 3 and after 4; an equal or lower rank gives
		/// false.
		/// </summary>
		public bool IsRankUp {
			get {
				return player.after.rank - player.before.rank > 0;
			}
		}

		/// <summary>
		/// Only the step from rank 9 to exactly 10 counts; 8 to 10 or 10 to 11 gives false.
		/// </summary>
		public bool IsReview {
			get {
				return player.after.rank == 10 && player.before.rank == 9;
			}
		}

		/// <summary>
		/// Both a null and an empty graphic_code give false.
		/// </summary>
		public bool IsOpenShikian {
			get {
				return !string.IsNullOrEmpty (garden_reward.graphic_code);
			}
		}

		/// <summary>
		/// DungeonList has no case and, like any undefined value, reaches default, which opens the
		/// dungeon list for dungeon_code.
		/// </summary>
		public void LoadNextScene ()
		{
			switch (this.after_scene_type) {
				case AfterDungeonSceneType.HomeScene:
					HomeScene.Load ();
					break;
				case AfterDungeonSceneType.RegionList:
					DungeonScene.LoadRegions (this.dungeon_code);
					break;
				case AfterDungeonSceneType.DeckScene:
					DeckScene.Load (false, true, null, null, null, 0, false, false, null);
					break;
				case AfterDungeonSceneType.GachaScene:
					GachaScene.Load ();
					break;
				case AfterDungeonSceneType.GardenScene:
					GardenScene.Load ();
					break;
				case AfterDungeonSceneType.DownLoadScene:
					// On WebGL the download step is skipped; elsewhere DownloadScene runs first
					// and home loads from its callback.
					if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WebGLPlayer) {
						HomeScene.Load();
					} else {
						Scenes.DownloadScene.Load(() => {
							HomeScene.Load();
						});
					}
					break;
				default:
					DungeonScene.LoadDungeons (this.dungeon_code);
					break;						
			}
		}
	}

	[Serializable]
	public class GardenRewardVO : BaseVO
	{
		public string name;
		public string graphic_code;
	}

	[Serializable]
	public class BattleResultPlayerVO : PlayerVO
	{
		public StatusVO before;
		public StatusVO after;
		public int reward_exp;
	}

	[Serializable]
	public class StatusVO : BaseVO
	{
		public int stamina;
		public int max_stamina;
		public int rank;
		public int exp;
		public int next_exp;
		public int friend;
		public int max_friend;
	}

	[Serializable]
	public class BattleResultUnitVO : UnitVO
	{
		public int reward_shihou_point;
		public int avatar_code;
	}

	[Serializable]
	public class BattleResultFriendVO : FriendVO
	{
		public bool friend_flg;
		public BattleResultPowersVO powers;
		public UnitVO unit;
	}

	[Serializable]
	public class BattleResultPowersVO : BaseVO
	{
		public int deck_power;
		public int hp;
		public int power;
	}

	[Serializable]
	public class DungeonAchievementVO
	{
		public DungeonAchievementStatus status;
		public string description;

		/// <summary>
		/// Both Complete and AlreadyCompleted count as done.
		/// </summary>
		public bool isCompleted {
			get {
				return this.status == DungeonAchievementStatus.Complete || this.status == DungeonAchievementStatus.AlreadyCompleted;
			}
		}
	}

	[Serializable]
	public class DungeonAchievementRewardVO
	{
		public int content_type;
		public string name;
		public int num;
	}
}
