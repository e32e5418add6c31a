/*
 * Fixed names of the folders and asset bundles kept under Assets/ServerAssets, with two getters
 * that turn them into full project paths. Folder constants end in a slash and bundle constants do
 * not. Each group is gathered into an array, all for folders and bundles for bundles, and
 * buildTarget and buildBundleTarget prefix every entry of those arrays with assetRoot. A name
 * reaches the path lists only through those arrays, so declaring a new constant alone adds nothing
 * to either list.
 */
using System.Collections.Generic;
using System.Linq;

namespace AssetBundles
{
    /// <summary>
    /// Static readonly fields are initialized in textual order, so the arrays all and bundles must
    /// stay below the string fields they list; moved above them, they would capture null entries.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// A const rather than a readonly field, so its value is fixed at compile time and does not
        /// depend on field initialization order; it has no trailing slash, which is why the getters
        /// insert one.
        /// </summary>
        public const string assetRoot = "Assets/ServerAssets";

        /// <summary>
        /// A bare name with no slash or root prefix; neither getter below combines it with
        /// assetRoot.
        /// </summary>
        public static readonly string buildOutput = "asset_bundles";

        //
        // Folders for using contents
        //
        public static readonly string battle_bg = "battle_bg/";
        /// <summary>
        /// Folder names keep a trailing slash, so buildTarget yields, for example,
        /// Assets/ServerAssets/char_chip/ rather than a path ending in the folder name.
        /// </summary>
        public static readonly string char_chip = "char_chip/";
        public static readonly string char_chip_body = "char_chip_body/";
        public static readonly string char_chip_clothing = "char_chip_clothing/";
        public static readonly string char_upper_icon = "char_upper_icon/";
        public static readonly string enemy_chip = "enemy_chip/";
        public static readonly string gacha_button = "gacha_button/";
        public static readonly string gacha_slide = "gacha_slide/";
        public static readonly string garden_bg = "garden_bg/";
        public static readonly string garden_floor = "garden_floor/";
        public static readonly string garden_object = "garden_object/";
        public static readonly string garden_wall = "garden_wall/";
        public static readonly string home_bg = "home_bg/";
        public static readonly string home_particle = "home_particle/";
        public static readonly string illustration = "illustration/";
        public static readonly string login_bonus_bg = "login_bonus_bg/";
        public static readonly string login_bonus_board = "login_bonus_board/";
        public static readonly string login_bonus_tab_text = "login_bonus_tab_text/";
        public static readonly string login_bonus_title = "login_bonus_title/";
        public static readonly string region_image = "region_image/";
        public static readonly string region_thumb = "region_thumb/";
        public static readonly string story_bg = "story_bg/";
        public static readonly string story_anim = "story_anim/";
        public static readonly string story_char_cut_in = "story_char_cut_in/";
        public static readonly string episode_bg = "episode_bg/";
        /// <summary>
        /// The field is named tutorlal_image while its value is tutorial_image/; only the value
        /// ends up in buildTarget.
        /// </summary>
        public static readonly string tutorlal_image = "tutorial_image/";

        //
        // Bundles
        //
        public static readonly string battle_effect = "battle_effect";
        /// <summary>
        /// Bundle names carry no trailing slash, so buildBundleTarget yields, for example,
        /// Assets/ServerAssets/char_summon_name.
        /// </summary>
        public static readonly string char_summon_name = "char_summon_name";
        public static readonly string char_chip_icon = "char_chip_icon";
        public static readonly string char_chip_clothing_icon = "char_chip_clothing_icon";
        public static readonly string char_face_icon = "char_face_icon";
        public static readonly string char_sp_skill_name = "char_sp_skill_name";
        public static readonly string downloader = "downloader";
        public static readonly string gacha_tab = "gacha_tab";
        public static readonly string garden_bg_icon = "garden_bg_icon";
        public static readonly string garden_floor_icon = "garden_floor_icon";
        public static readonly string garden_icon = "garden_icon";
        public static readonly string garden_object_icon = "garden_object_icon";
        public static readonly string garden_wall_icon = "garden_wall_icon";
        public static readonly string enemy_face_icon = "enemy_face_icon";
        public static readonly string item_icon = "item_icon";
        public static readonly string pack_item_icon = "pack_item_icon";
        public static readonly string stamp = "stamp";
        public static readonly string story_chapter = "story_chapter";
        public static readonly string story_title = "story_title";
        public static readonly string title_icon = "title_icon";
        public static readonly string weapon_icon = "weapon_icon";

        //
        // Castの出力バンドル格納先
        //
        public static List<string> buildBundleTarget
        {
            // Each read runs the Select afresh and returns a new list, so editing the result never
            // alters bundles; with its 21 entries it returns 21 paths in array order.
            get
            {
                return bundles
                    .Select(s => assetRoot + "/" + s)
                    .ToList();
            }
        }

        // Castの出力格納先
        public static List<string> buildTarget
        {
            // Same pattern over all: battle_bg/ becomes Assets/ServerAssets/battle_bg/, one path
            // per folder, in array order, in a new list on every read.
            get
            {
                return all
                    .Select(s => assetRoot + "/" + s)
                    .ToList();
            }
        }

        // bundleにするフォルダ
        public static readonly string[] all = new[] {
            battle_bg,
            char_chip,
            char_chip_body,
            char_chip_clothing,
            char_upper_icon,
            enemy_chip,
            gacha_button,
            gacha_slide,
            garden_bg,
            garden_floor,
            garden_object,
            garden_wall,
            home_bg,
            home_particle,
            illustration,
            login_bonus_bg,
            login_bonus_board,
            login_bonus_tab_text,
            login_bonus_title,
            region_image,
            region_thumb,
            story_bg,
            story_anim,
            story_char_cut_in,
            episode_bg,
            tutorlal_image,
        };

        // bundle一覧
        public static readonly string[] bundles =
            new[] {
                battle_effect,
                char_summon_name,
                char_chip_icon,
                char_chip_clothing_icon,
                char_face_icon,
                char_sp_skill_name,
                downloader,
                gacha_tab,
                garden_bg_icon,
                garden_floor_icon,
                garden_icon,
                garden_object_icon,
                garden_wall_icon,
                enemy_face_icon,
                item_icon,
                pack_item_icon,
                title_icon,
                stamp,
                story_chapter,
                story_title,
                weapon_icon,
            };
    }
}
