/*
 * Plain serializable containers for the home-screen response. HomeResVO nests HomePlayerResVO
 * along with banner and alert data, and HomeProxy.Home copies most of the player part into the
 * shared player record.
 */
using System.Collections.Generic;

namespace Core.VO
{
    /// <summary>
    /// V-001
    /// </summary>
    [System.Serializable]
	public class HomeResVO : BaseVO
	{
        public HomePlayerResVO player; // プレイヤーの情報
        public SeasonVO season; //シーズン情報
        public NpcVO navi; //ナビキャラ
        public GameAlertVO game_alert; //新規ガチャ、新規キャラの情報と新規発生クエストの通知情報
        public List<ItemVO> event_items; // イベント（バナーで案内中）のポイント情報
        public BannerVO banner; // バナー情報
	}

    /// <summary>
    /// HomeProxy.Home copies only some of these fields onto App.core.player; next_achievement is
    /// not copied there.
    /// </summary>
    [System.Serializable]
    public class HomePlayerResVO : BaseVO
    {
        public ChargePointVO charge_point; // チャージマナの情報
        public PlayerRankVO rank; // プレイヤーランクの情報
        public StaminaVO stamina; // スタミナの情報
        public RaidPointVO raid_point; // レイドポイントの情報
        public PlayerNotificationVO notification; // プレイヤー通知フラグ
        public AchievementVO next_achievement; // 達成条件の情報
        public StoryVO story; // ストーリー進捗情報
        public CurrencyVO currency;
    }

    [System.Serializable]
    public class HomeNotificationVO : BaseVO
    {
        public int present_num; // プレゼント状況（0[無し]）
        public int achievement_num; // 受け取り可能な達成ミッション（0[無し]）
        public int friend_approval_num; // フレンド申請（0[無し]）
    }

    [System.Serializable]
    public class BannerVO
    {
        public string banner_file_path;
        public LoadSceneType load_scene_type;


        /// <summary>
        /// Read-only alias that returns banner_file_path unchanged, with no prefix added, unlike
        /// the path properties in the login bonus types.
        /// </summary>
        public string banner_path
        {
            get
            {
                return banner_file_path;
            }
        }
    }
}
