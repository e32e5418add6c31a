/*
 * Rename dialog that edits the group name through a native input field on WebGL or a touch screen
 * keyboard elsewhere. Both paths enable the change button only when the text is non-empty and
 * differs from the name passed to Init. The button sends the current text of the active path to
 * the callback.
 */
namespace Scenes.Chat
{
    using Core;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class GroupNameDialog : BaseScript
    {
        [SerializeField] Button background = null;
        [SerializeField] Button inputField = null;
        [SerializeField] Text inputText = null;
        [SerializeField] WebGLNativeInputField webGLInputField = null;
        [SerializeField] Button backButton = null;
        [SerializeField] Button nameChangeButton = null;

        TouchScreenKeyboard keyboard;
        string initialGroupName;

        public void Init(string groupName, Action<string> onClickNameChangeButton)
        {
            initialGroupName = groupName;

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                webGLInputField.SetActive(true);
                webGLInputField.text = groupName;
                webGLInputField.maxLength = 10;
                // Clearing listeners first keeps repeated Init calls from stacking validators on
                // the same field.
                webGLInputField.onValueChanged.RemoveAllListeners();
                webGLInputField.onValueChanged.AddListener(str => {
                    nameChangeButton.SetInteractable(webGLInputField.text != initialGroupName && webGLInputField.text != string.Empty);
                });
                webGLInputField.SetActive(true);
            }
            else
            {
                inputText.text = groupName;
                inputField.SetListener(OnClickInputField);  
                inputField.SetActive(true);
            }

            // Disabled until an edit produces a valid name, so the unchanged name cannot be
            // submitted right after opening.
            nameChangeButton.SetInteractable(false);
            nameChangeButton.SetListener(() => {
                if (Application.platform == RuntimePlatform.WebGLPlayer)
                    onClickNameChangeButton(webGLInputField.text);
                else
                    onClickNameChangeButton(inputText.text);
            });
            background.SetListener(Hide);
            backButton.SetListener(Hide);
        }

        void OnClickInputField()
        {
            keyboard = TouchScreenKeyboard.Open(inputText.text);
        }

        protected override void Update()
        {
            // While the keyboard is open, each frame copies its text into the label and rechecks
            // it. Once the keyboard reports done, copying stops and the label keeps the last
            // copied text.
            if(!(keyboard is null) && !keyboard.done)
            {
                inputText.text = keyboard.text;
                nameChangeButton.SetInteractable(keyboard.text != initialGroupName && keyboard.text != string.Empty);
            }
        }

        public void Show() => SetActive(true);
        public void Hide() => SetActive(false);
    }
}
