/*
 * Switches the chat pane between a placeholder text object and the message list, and forwards new
 * messages to the list. Init shows the list and Reset shows the text again, while Show and Hide
 * toggle the whole pane.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Core;
using Core.VO;
using Scenes.Profile;

namespace Scenes.Chat
{
  public class ChatMessagesView : BaseScript
  {
    [SerializeField] private GameObject text;
    [SerializeField] private ChatMessageListView listView;
    private SceneAssets assets;

    public void Init(ChatGroupVO chatGroup, SceneAssets assets, Action<int> onClickDungeonEntryButton)
    {
      text.SetActive(false);
      listView.Init(chatGroup, assets, onClickDungeonEntryButton);
      listView.SetActive(true);
    }

    public void AddMessage(ChatMessageVO chatMessage)
    {
      listView.AddMessage(chatMessage);
    }

    public void Reset()
    {
      listView.SetActive(false);
      text.SetActive(true);
    }

    public void Show()
    {
      this.SetActive(true);
    }

    public void Hide()
    {
      this.SetActive(false);
    }
  }
}
