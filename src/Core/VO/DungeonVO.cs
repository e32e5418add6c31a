/*
 * Describes one dungeon: its entry cost, requirements, reward, daily limits and status flags. Two
 * derived members build its image path from code and raise a warning flag from death_timer_turn.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class DungeonVO : BaseVO
    {
        /// <summary>
        /// The values 1 and 2 are explicit, so a serialized 0 matches neither member.
        /// </summary>
        public enum DungeonType
        {
            Main = 1,
            Shikihime = 2
        }
        public int code;
        public string name;
        public int position;
        public VO.DungeonVO.DungeonType dungeon_type;
        //初回クリアフラグ
        public bool battle_flg;
        //スタミナ消費量
        public int stamina;
        //戦力ポイント
        public int rp;
        //敵の属性
        public AttrType enemy_attribute_type;
        //リワード
        public RewardVO reward;
        //指揮官のうまあわせポイント
        public int shihou_point;
        //NEWフラグ
        public bool new_flg;
        //クリアフラグ
        public bool clear_flg;
        //アチーブメントリスト
        public List<DungeonAchievementVO> dungeon_achievements;
        //指揮官
        public UnitVO unit;
        //要求レベル
        public int required_unit_level;
        //要求ランク
        public int require_rank;
        //要求アイテム
        public ItemVO require_item;
        //NPC枠数
        public int npc_num;
        //日制限数
        public int daily_limit;
        //本日ダンジョン突入回数
        public int daily_enter_num;
        //スキップ演出表示フラグ
        public bool show_skip_flg;
        //スキップできるか
        public bool can_skip_flg;
        //前回ストーリー
        public int before_story_code;
        //選択可能
        public bool selectable_flg;
        //access可能
        public bool available_flg;

        public int death_timer_turn;

        /// <summary>
        /// For code 12 this gives "/game_images/dungeon_images/12.png".
        /// </summary>
        public string image_path => "/game_images/dungeon_images/" + code + ".png";

        /// <summary>
        /// True for any positive turn count; zero or a negative count means no warning.
        /// </summary>
        public bool IsWarning => death_timer_turn > 0;
    }
}
