/*
 * Room search popup: the player types a room ID of up to five characters, and the search callback
 * receives it.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using UnityEngine.Events;
using System;

namespace Scenes.Dungeon
{
    public class RoomSerachView : Core.BaseScript
    {
        [SerializeField] private Button background;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button searchButton;
        [SerializeField] private WebGLNativeInputField roomIdField;
        [SerializeField] private Text placeHolder;
        
        public void Init(Action<string> onClickSearchButton)
        {
            this.roomIdField.maxLength = 5;
            this.background.SetListener(this.Hide);
            this.closeButton.SetListener(this.Hide);
            // The placeholder text differs between the WebGL player and other platforms.
            this.placeHolder.text = Application.platform == RuntimePlatform.WebGLPlayer ? "クリックして入力" : "タップして入力";
            this.searchButton.SetListener(() =>
            {
                // An empty field does nothing, so the callback never receives an empty ID.
                if (this.roomIdField.text != string.Empty)
                {
                    onClickSearchButton.Invoke(this.roomIdField.text);
                }
            });
        }

        public void Reset()
        {
            this.roomIdField.text = string.Empty;
        }

        public void Show() => this.SetActive(true);
        /// <summary>
        /// Hiding also clears the field, so the popup reopens empty.
        /// </summary>
        public void Hide() 
        {
            this.SetActive(false);
            this.Reset();
        }
    }
}
