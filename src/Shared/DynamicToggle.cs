using UnityEngine;
using UnityEngine.UI;

namespace Shared
{
    /// <summary>
    /// A tab whose label is an image set at run time. SetIndex gives the tab the background of its
    /// place in the row: the first and last tabs have their own, the rest share one.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class DynamicToggle : MonoBehaviour
    {
        [SerializeField]
        private Image textImage;

        [SerializeField]
        private Image background;

        [SerializeField]
        private Sprite leftSprite;

        [SerializeField]
        private Sprite centerSprite;

        [SerializeField]
        private Sprite rightSprite;

        public Toggle toggle
        {
            get { return GetComponent<Toggle>(); }
        }

        public void SetTextImageSprite(Sprite sprite)
        {
            textImage.sprite = sprite;
        }

        public void SetIndex(int index, int count)
        {
            var sprite = centerSprite;
            if (index == 0)
            {
                sprite = leftSprite;
            }
            else if (index == count - 1)
            {
                sprite = rightSprite;
            }
            background.sprite = sprite;
        }
    }
}
