using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;
using Scenes.Chat;
using System;

namespace Scenes.Chat {
  /// <summary>
  /// Renders one chat message row. Each ChatMessageInfo already holds the message's title icon,
  /// stamp sprite and row height. The cell hides every balloon group and then shows the one that
  /// matches the message type and sender: system (player id 0), the user (id equal to
  /// App.core.player.id), or another player. Text balloon heights are info.height minus a fixed
  /// margin, so the heights computed in ChatMessageInfo and the offsets used here go together.
  /// </summary>
  public class ChatMessageCellView : TableViewCell<ChatMessageInfo> {
    [SerializeField] private Text date;
    [SerializeField] private Text time;
    [SerializeField] private GameObject information;

    [SerializeField] private GameObject playerBallon;
    [SerializeField] private Text playerText;
    [SerializeField] private GameObject playerTextBallon;
    [SerializeField] private Image playerStamp;
    
    [SerializeField] private GameObject otherBallon;
    [SerializeField] private Image otherTitleIcon;
    [SerializeField] private Text otherName;
    [SerializeField] private Text otherText;
    [SerializeField] private GameObject otherTextBallon;
    [SerializeField] private Image otherStamp;

    [SerializeField] private GameObject systemBallon;
    [SerializeField] private GameObject systemTextBallon;
    [SerializeField] private Text systemText;

    [SerializeField] private GameObject otherRecruitBallon;
    [SerializeField] private Text dungeonName;
    [SerializeField] private Button dungeonJoinButton;

    public override void UpdateContent(ChatMessageInfo info) {
      SetActive(false);
      SetActive(true);
      // information is hidden here and not shown again in this method.
      information.SetActive(false);
      playerBallon.SetActive(false);
      otherBallon.SetActive(false);
      systemBallon.SetActive(false);

      switch(info.vo.message_type) {
        case ChatMessageVO.MessageType.Text:
        if(info.vo.player.id == 0) { // システムメッセージの場合
          systemText.text = info.vo.body;
          // The width comes from the player balloon rather than the system one. For example, a
          // 2-line system text has height 2*33+40 = 106, so the balloon gets 94.
          systemTextBallon.GetRectTransform().sizeDelta = new Vector2(playerTextBallon.GetRectTransform().sizeDelta.x, info.height - 12f);
          systemBallon.SetActive(true);
        } else if(info.vo.player.id == App.core.player.id) { // ユーザー自身のメッセージ場合
          playerStamp.SetActive(false);
          playerTextBallon.SetActive(true);
          playerBallon.SetActive(true);
          // For example, a 1-line message of the user's own has height 33+40 = 73, so its balloon
          // gets 61.
          playerTextBallon.GetRectTransform().sizeDelta = new Vector2(playerTextBallon.GetRectTransform().sizeDelta.x, info.height - 12f);
          playerText.text = info.vo.body;
        } else {
          otherTitleIcon.sprite = info.titleIcon;
          otherName.text = info.vo.player.name;
          otherTextBallon.SetActive(true);
          otherStamp.SetActive(false);
          otherRecruitBallon.SetActive(false);
          otherBallon.SetActive(true);
          // For example, a 3-line message from another player has height 99+80 = 179, so its
          // balloon gets 119.
          otherTextBallon.GetRectTransform().sizeDelta = new Vector2(otherTextBallon.GetRectTransform().sizeDelta.x, info.height - 60f);
          otherText.text = info.vo.body;
        }
        break;
        // Stamps show the sprite resolved in ChatMessageInfo and hide the text balloon.
        case ChatMessageVO.MessageType.Stamp:
        if(info.vo.player.id == App.core.player.id) { // ユーザー自身のスタンプの場合
          playerStamp.sprite = info.stamp;
          playerTextBallon.SetActive(false);
          playerStamp.SetActive(true);
          playerBallon.SetActive(true);
        } else {
          otherTitleIcon.sprite = info.titleIcon;
          otherName.text = info.vo.player.name;
          otherStamp.sprite = info.stamp;
          otherTextBallon.SetActive(false);
          otherStamp.SetActive(true);
          otherRecruitBallon.SetActive(false);
          otherBallon.SetActive(true);
        }
        break;
        // The user's own entry shows an empty text balloon; another player's entry shows the
        // recruit balloon with the dungeon name and a join button.
        case ChatMessageVO.MessageType.DungeonEntry:
        if(info.vo.player.id == App.core.player.id) {
          playerStamp.SetActive(false);
          playerTextBallon.SetActive(true);
          playerBallon.SetActive(true);
          playerTextBallon.GetRectTransform().sizeDelta = new Vector2(playerTextBallon.GetRectTransform().sizeDelta.x, info.height - 22f);
          playerText.text = string.Empty;
        } else {
          otherTitleIcon.sprite = info.titleIcon;
          otherName.text = info.vo.player.name;
          dungeonName.text = info.vo.dungeon_entry.dungeon.name;
          // Rebound on each update, so a reused cell passes the id of the entry it now shows.
          dungeonJoinButton.SetListener(() => {
            info.onClickDungeonEntryButton(info.vo.dungeon_entry.id);
          });
          otherTextBallon.SetActive(false);
          otherStamp.SetActive(false);
          otherRecruitBallon.SetActive(true);
          otherBallon.SetActive(true);
          otherText.text = info.vo.body;
        }
        break;
      }
      // Date and time share the date Text, one per line; the separate time field is not written
      // here.
      date.text = info.vo.created_date + "\n" + info.vo.created_time;
      date.SetActive(true);
    }
  }

  /// <summary>
  /// Computes each message's display data once, so UpdateContent does no sprite lookup or text
  /// measuring.
  /// </summary>
  public class ChatMessageInfo {
    public ChatMessageVO vo;
    public Sprite titleIcon;
    public Sprite stamp;
    public float height;
    public Action<int> onClickDungeonEntryButton;
    /// <summary>
    /// setting should match the message Text's font and width, or the measured line count, and with
    /// it the height, will not fit the balloon.
    /// </summary>
    public ChatMessageInfo(ChatMessageVO vo, SceneAssets assets,TextGenerationSettings setting, Action<int> onClickDungeonEntryButton) {
      this.vo = vo;
      this.onClickDungeonEntryButton = onClickDungeonEntryButton;

      // System messages (player id 0) get no title icon, so their VO need not carry a title.
      if(vo.player.id != 0) {
        titleIcon = assets.Find<Sprite>(vo.player.title.icon_path);
      }

      if(vo.message_type == ChatMessageVO.MessageType.Stamp){
        stamp = assets.Find<Sprite>(vo.stamp.path);
      }

      switch(vo.message_type) {
        case ChatMessageVO.MessageType.Text:
        var generator = new TextGenerator();
        generator.Populate(vo.body, setting);
        // 33 units per line, plus 40 for system and own messages or 80 for others. For example, 2
        // lines from another player give 66 + 80 = 146.
        height = generator.lineCount * 33;
        if(vo.player.id == 0) { // システムメッセージの場合
          height += 40;
        } else if(vo.player.id == App.core.player.id) { // ユーザー自身のメッセージ場合
          height += 40;
        } else {
          height += 80;
        }
        break;
        case ChatMessageVO.MessageType.Stamp:
        // Stamp rows have fixed heights, not measured ones: 170 for the user's own, 190 for
        // others.
        if(vo.player.id == App.core.player.id) {
          height = 170;
        } else {
          height = 190;
        }
        break;
        case ChatMessageVO.MessageType.DungeonEntry:
        // The user's own dungeon entry gets height 0; another player's entry gets 230.
        if(vo.player.id == App.core.player.id) {
          height = 0;
        } else {
          height = 230;
        }
        break;
      }
    }
  }

}
