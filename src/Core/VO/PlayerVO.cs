/*
 * Holds the player's serializable state, grouping sub-records for stamina, currencies, rank,
 * settings and notifications. PlayerVO adds a few rules on top: tutorial completion, a
 * de-duplicated list of visited scenes, and how an incoming game alert replaces the stored one.
 * ChargePointVO keeps paid and free points separate and spends free points first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Proxies;

namespace Core.VO
{
	[Serializable]
	public class PlayerVO : BaseVO
	{
		public enum REGISTER_STATUS
		{
			NONE = 0,
			PROGRESS = 1,
			FINISH = 2,
			ERROR = 99,
		}
		public enum STATUS
		{
			NONE = 0,
			NORMAL=1,
			BATTLE=2,
			DUNGEON_ENTRY=3,
			BATTLE_RESULT=4,
		}

		public int id;
		public string name;
		public string request_token;
		public REGISTER_STATUS register_status;
		public TutorialVO tutorial;
		public STATUS status;
		public TitleVO title;
		public ChargePointVO charge_point;
		public PlayerRankVO rank;
		public StaminaVO stamina;
		public RaidPointVO raid_point;
		public CurrencyVO currency;
		public BattleStartVO battle;
		public DungeonEntryVO dungeon_entry;
		public PlayerSettingVO player_setting;
		public PlayerNotificationVO notification;
		public StoryVO story;
		public GameAlertVO game_alert;
		public List<AppConst.SceneType> visited_scene_codes;
		public bool multi_platform;

		public bool IsTutorialFinished
		{
			get
			{
				// Finished only when registration is FINISH and no tutorial step remains; a null
				// tutorial and a code of 0 both count as done.
				return register_status == REGISTER_STATUS.FINISH && (tutorial == null || tutorial.code == 0);
			}
		}

		public bool HasVisited(AppConst.SceneType sceneCode)
		{
			// visited_scene_codes must be non-null before this or VisitScene is called, and
			// Contains scans the list linearly.
			return visited_scene_codes.Contains(sceneCode);
		}

		public void VisitScene(AppConst.SceneType sceneCode)
		{
			if (!HasVisited(sceneCode))
			{
				visited_scene_codes.Add(sceneCode);
			}
		}

		public void UpdateGameAlertVO(GameAlertVO gameAlertVO)
		{
			// A hidden alert always replaces the stored one. A shown alert replaces it when
			// nothing is stored or the timestamps differ; with the same timestamp, the stored
			// instance is kept and its display flag is cleared.
			if (!gameAlertVO.display) {this.game_alert = gameAlertVO; return; }
			if (this.game_alert == null) { this.game_alert = gameAlertVO; return; }
			if (this.game_alert.timestamp != gameAlertVO.timestamp) { this.game_alert = gameAlertVO; return; }
			this.game_alert.display = false;
		}
	}

	[Serializable]
	public class ChargePointVO
	{
		public int paid_point;
		public int free_point;
		public int Point
		{
			get
			{
				return paid_point + free_point;
			}
		}

		public void UsePoint(int num)
		{
			// Spends free points first and takes any shortfall from paid points. With 3 free and
			// 10 paid, using 5 leaves free at -2, so paid drops to 8 and free resets to 0. Asking
			// for more than the total throws before anything changes.
			if (num > Point) { throw new Exception(); }
			free_point = free_point - num;
			if (free_point < 0)
			{
				paid_point = paid_point + free_point;
				free_point = 0;
			}
		}
	}

	[Serializable]
	public class PlayerRankVO
	{
		public int rank;
		public int exp;
		public int next_exp;

		public string Exp
		{
			get
			{
				return exp + "/" + next_exp;
			}
		}
	}

	[Serializable]
	public class StaminaVO : BaseVO
	{
		public int stamina;
		public int max_stamina;
		public int sec_to_stamina_add;
		public int stamina_add_interval;
	}

	[Serializable]
	public class RaidPointVO : BaseVO
	{
		public int raid_point;
		public int sec_to_raid_point_add;
		public int raid_point_add_interval;
	}

	[Serializable]
	public class PlayerSettingVO : BaseVO
	{
		public bool battle_auto_flg;
		public PlayerProxy.BattleSpeedType battle_speed_type;
		public bool battle_long_tap_detail;
		public float sound_master_volume;
		public float sound_bgm_volume;
		public float sound_se_volume;
		public float sound_voice_volume;
		public bool ignore_charge_point_receive_notice;
	}

	[Serializable]
	public class PlayerNotificationVO : BaseVO
	{
		public bool present;
		public bool achievement;
		public bool friend_approval;
		public bool unread_chat_group;
		public bool unread_summon;
	}
}
