/*
 * A game alert; message puts display_at on the first line and content on the next.
 */
namespace Core.VO
{
    [System.Serializable]
    public class GameAlertVO : BaseVO
    {
        public string content;
        public string display_at;
        public bool display;
        public int timestamp;

        public string message => display_at + "\n" + content;
    }
}
