/*
 * Deck selection records that each pair a deck id with its selected flag; SelectedDecksVO wraps a
 * list of them.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class SelectedDeckVO
    {
        public int id;
        public bool selected;
    }

    [System.Serializable]
    public class SelectedDecksVO : BaseVO
    {
        private List<SelectedDeckVO> decks;
    }
}
