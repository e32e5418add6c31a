/*
 * Two-button confirmation dialog built from a prefab. Build and BuildWithToggle differ only in
 * whether the toggle is shown, and both log and return null when the prefab yields no window. Init
 * wires each non-null callback and passes the window itself, so a handler can read isToggleOn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Shared.Modal
{
    public class YesNoWindow : BaseWindow
    {
        [SerializeField] private Button yesButton;
        [SerializeField] private Button noButton;
        [SerializeField] private Text titleLabel;
        [SerializeField] private Text contents;
        [SerializeField] private Toggle toggle;

        public static YesNoWindow Build(GameObject prefab, string title, string mainStr, System.Action<YesNoWindow> onYesClick, System.Action<YesNoWindow> onNoClick)
        {
            var window = BaseWindow.BuildFromPrefab<YesNoWindow>(prefab);

            if (window == null)
            {
                Debug.unityLogger.LogError("YesNoWindow.Build", "window == null");
                return null;
            }

            window.Init(title, mainStr, onYesClick, onNoClick, false);

            return window;
        }

        /// <summary>
        /// Same as Build, but the toggle is shown; handlers read its state through isToggleOn.
        /// </summary>
        public static YesNoWindow BuildWithToggle(GameObject prefab, string title, string mainStr, System.Action<YesNoWindow> onYesClick, System.Action<YesNoWindow> onNoClick)
        {
            var window = BaseWindow.BuildFromPrefab<YesNoWindow>(prefab);

            if (window == null)
            {
                Debug.unityLogger.LogError("YesNoWindow.BuildWithToggle", "window == null");
                return null;
            }

            window.Init(title, mainStr, onYesClick, onNoClick, true);

            return window;
        }

        /// <summary>
        /// Sets both texts and shows or hides the toggle. A null callback leaves its button without
        /// a listener from here.
        /// </summary>
        private void Init(string title, string mainStr, System.Action<YesNoWindow> onYesClick, System.Action<YesNoWindow> onNoClick, bool enableToggle)
        {
            if (onYesClick != null)
            {
                yesButton.onClick.AddListener(() => onYesClick(this));
            }

            if (onNoClick != null)
            {
                noButton.onClick.AddListener(() => onNoClick(this));
            }

            titleLabel.text = title;
            contents.text = mainStr;
            toggle.SetActive(enableToggle);
        }

        /// <summary>
        /// A missing or destroyed toggle counts as off, through Unity's bool conversion. Otherwise
        /// the method returns isOn, even when the toggle was hidden.
        /// </summary>
        public bool isToggleOn()
        {
            if (toggle == false)
            {
                return false;
            }

            return toggle.isOn;
        }
    }
}
