// Stand-in for Unity UI Extensions' ScrollSnap: the current page, held and reported on each page change.
namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        public event System.Action<int> onPageChange;

        private int page;

        public int CurrentPage()
        {
            return page;
        }

        public void ChangePage(int page)
        {
            this.page = page;
            onPageChange?.Invoke(page);
        }
    }
}
