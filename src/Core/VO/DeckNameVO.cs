/*
 * Serializable payload that carries a single DeckVO in a BaseVO response.
 */
namespace Core.VO
{
    [System.Serializable]
    public class DeckNameVO : BaseVO
    {
        public DeckVO deck;
    }
}
