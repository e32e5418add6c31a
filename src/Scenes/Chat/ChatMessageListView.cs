/*
 * Holds a chat group's messages as table rows, oldest first. Init builds one text-measuring
 * setting from the sample Text, and every row info is created with it. The table then reads each
 * row's height back from its info.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Core.Faye.Message;
using Shared;

namespace Scenes.Chat
{
  public class ChatMessageListView : TableViewController<ChatMessageInfo>
  {
    private SceneAssets assets;
    [SerializeField] private Text settingSampleText;
    private TextGenerationSettings setting;
    private Action<int> onClickDungeonEntryButton;

    public void Init(ChatGroupVO chatGroup, SceneAssets assets, Action<int> onClickDungeonEntryButton)
    {
      setting = settingSampleText.GetGenerationSettings(new Vector2(440, 1000));
      inverse = true;
      this.onClickDungeonEntryButton = onClickDungeonEntryButton;
      this.assets = assets;
      tableData = chatGroup.chat_messages.Select(chat_message => new ChatMessageInfo(chat_message, assets, setting, onClickDungeonEntryButton)).ToList();
      // The group's list is kept newest first, so reversing it puts the oldest message at index 0
      // and lets AddMessage append new ones at the end.
      tableData.Reverse();
      UpdateContents(reload: true);
    }

    public void AddMessage(ChatMessageVO chatMessage)
    {
      tableData.Add(new ChatMessageInfo(chatMessage, assets, setting, onClickDungeonEntryButton));
      UpdateContents(reload: true);
    }

    protected override float CellHeightAtIndex(int index)
    {
      return tableData[index].height;
    }
  }
}
