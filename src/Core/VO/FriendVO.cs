/*
 * Friend-list entry with profile, deck power and title; LoginAtStr adds a last-login label before
 * last_accessed_seconds formatted by GetLimitTimeStr.
 */
namespace Core.VO
{
    [System.Serializable]
    public class FriendVO : BaseVO
    {
        public int id;
        public string name;
        public int rank;
        public int deck_power;
        public int last_accessed_seconds; // シリアライズ処理でこの変数が必要
        public string comment;
        public TitleVO title;
        public int garden_id;

        public string LoginAtStr => "最終ログイン:" + last_accessed_seconds.GetLimitTimeStr();
    }
}
