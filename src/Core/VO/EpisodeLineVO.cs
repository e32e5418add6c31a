/*
 * One scripted episode line, tagged by line_type and grouped with other lines through a nonzero
 * sync_label. Bool helpers test the type, and BgPath appends target_code to the episode background
 * folder.
 */
namespace Core.VO
{
    [System.Serializable]
    public class EpisodeLineVO : BaseVO
    {
        public enum ELineType
        {
            Expression, // 差分表示 wordのみ
            Heading,    // 章タイトル 無限テキストボックスのみ
            Bg,         // 背景切り替え
            Cover,       // カバー
        }

        public enum ENameBgType
        {
            Chara,
            Narrator,
        }

        public ELineType line_type;
        public int sync_label;
        public string target_code;
        public string name;
        public string content;
        public bool IsExpressionLine => line_type == ELineType.Expression;
        public bool IsHeadingLine => line_type == ELineType.Heading;
        public bool IsBgLine => line_type == ELineType.Bg;
        public bool IsCoverLine => line_type == ELineType.Cover;

        /// <summary>
        /// Only meaningful for Bg lines; EpisodeVO collects it from those lines alone.
        /// </summary>
        public string BgPath => AssetBundles.Paths.episode_bg + target_code;
    }
}
