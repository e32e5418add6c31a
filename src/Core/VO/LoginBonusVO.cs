/*
 * Response shapes for the login bonus endpoints, plus helpers that turn numeric codes into asset
 * paths by appending the number to a prefix from Paths.
 */
using Core.VO;
using System;
using System.Collections.Generic;
using AssetBundles;


namespace Core.VO
{
    [Serializable]
    public class LoginBonusResVO : BaseVO
    {
        public List<LoginBonusVO> login_bonuses;
    }

    [Serializable]
    public class LoginBonusReceiveResVO : BaseVO
    {
        public LoginBonusReceptionVO reception; //受け取りpresenter case R-001の時だけ
        public List<LoginBonusVO> login_bonuses; //ログインボーナス情報
    }

    [Serializable]
    public class LoginBonusVO : BaseVO
    {
        public int code; //ログインボーナスコード
        public string name; //ログインボーナス名称
        public List<RewardVO> rewards; //獲得報酬
        public int day;
        public int board_type; //果樹情報種類

        /// <summary>
        /// Derived on each read from board_type, while tab_text_path and title_path use code, so
        /// two bonuses that share a board_type share a board image path.
        /// </summary>
        public string board_path
        {
            get
            {
                return BoardPath(board_type);
            }
        }
        public string tab_text_path
        {
            get
            {
                return TabTextPath(code);
            }
        }
        public string title_path
        {
            get
            {
                return TitlePath(code);
            }
        }

        /// <summary>
        /// Concatenates the prefix with the number's decimal text, so board_type 3 yields
        /// Paths.login_bonus_board followed by "3"; no separator or extension is added here.
        /// </summary>
        public static string BoardPath(int board_type)
        {
            return Paths.login_bonus_board + board_type;
        }
        public static string TabTextPath(int code)
        {
            return Paths.login_bonus_tab_text + code;
        }
        public static string TitlePath(int code)
        {
            return Paths.login_bonus_title + code;
        }
    }

    [Serializable]
    public class LoginBonusReceptionVO : BaseVO
    {
        public NpcVO npc; //ログインボーナス受け取りを案内するNPCの情報
        public int bg_type; // 背景画像

        public string bg_path
        {
            get
            {
                return BgPath(bg_type);
            }
        }

        /// <summary>
        /// Same scheme as the board path, keyed by bg_type; because it is static, it can build a
        /// path without an instance.
        /// </summary>
        public static string BgPath(int bg_type)
        {
            return Paths.login_bonus_bg + bg_type;
        }
    }
}
