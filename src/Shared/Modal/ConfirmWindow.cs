/*
 * A single-message window whose main button and background button both report back through the
 * same callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Shared.Modal
{
    /// <summary>
    /// 確認用ウィンドウ.
    /// </summary>
    public class ConfirmWindow : BaseWindow
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Button bgButton;
        [SerializeField]
        private Text titleLabel;
        [SerializeField]
        private Text contents;

        /// <summary>
        /// Logs and returns null when the prefab has no ConfirmWindow, otherwise fills title and
        /// text through Init.
        /// </summary>
        public static ConfirmWindow Build(
            GameObject prefab,
            string title,
            string mainStr,
            Action<ConfirmWindow> onClick)
        {
            var confirmWindow = BuildFromPrefab<ConfirmWindow>(prefab);
            if (confirmWindow == null)
            {
                Debug.unityLogger.LogError("ConfirmWindow.Build", "confirmWindow == null");
                return null;
            }

            confirmWindow.Init(title, mainStr, onClick);
            return confirmWindow;
        }

        public void Init(string title, string mainStr, Action<ConfirmWindow> onClick)
        {
            // With a null callback neither button gets a handler; otherwise both pass this window
            // to the callback, which is where callers such as ProductListView close it.
            if (onClick != null)
            {
                button.onClick.AddListener(() =>
                {
                    onClick(this);
                });

                bgButton.onClick.AddListener(() =>
                {
                    onClick(this);
                });
            }
            titleLabel.text = title;
            contents.text = mainStr;
        }
    }
}
