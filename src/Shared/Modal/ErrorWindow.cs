/*
 * Error message window that always ends in a return to the title screen: the text gets a fixed
 * notice appended, and both buttons close every modal and then load the title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Scenes.Title;

namespace Shared.Modal
{
    public class ErrorWindow : BaseWindow
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Button bgButton;
        [SerializeField]
        private Text titleLabel;
        [SerializeField]
        private Text contents;

        public static ErrorWindow Build(
            GameObject prefab,
            string title,
            string mainStr)
        {
            var errorWindow = BuildFromPrefab<ErrorWindow>(prefab);
            if (errorWindow == null)
            {
                Debug.unityLogger.LogError("errorWindow.Build", "errorWindow == null");
                return null;
            }

            errorWindow.Init(title, mainStr);
            return errorWindow;
        }

        public void Init(string title, string mainStr)
        {
            mainStr += "\nタイトル画面に戻ります。";
            // Forced visible so the window always offers a way out.
            button.SetActive(true);
            button.onClick.AddListener(() =>
            {
                // Open modals are closed first, then the title scene is loaded.
                App.layer.modal.CloseAll();
                TitleScene.Load();
            });
            bgButton.onClick.AddListener(() =>
            {
                App.layer.modal.CloseAll();
                TitleScene.Load();
            });
            titleLabel.text = title;
            contents.text = mainStr;
        }
    }
}
