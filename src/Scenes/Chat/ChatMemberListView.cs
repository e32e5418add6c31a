/*
 * Shows a chat group's members in a table, two per row. Surplus panels in a row are hidden.
 * ChatMemberInfo resolves the member's title icon sprite from SceneAssets when it is built and
 * keeps the profile callback. The list view uses a fixed row height of 150.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Core;
using System.Linq;
using System;

namespace Scenes.Chat {
  public class ChatMemberChildView : Shared.TableViewCell<List<ChatMemberInfo>> {
    [SerializeField] private List<ChatGroupMemberCell> chatMemberPanels;

    private const int ColNum = 2;

    public override void UpdateContent(List<ChatMemberInfo> infos) {
      // 余りのセルは非表示にする
      for(int i = 0; i < ColNum; i++) {
        if(i < infos.Count) {
          // A filled panel is handed to Show; only the unused panels get an explicit
          // SetActive(false) here.
          chatMemberPanels[i].Show(infos[i]);
        } else {
          chatMemberPanels[i].SetActive(false);
        }
      }
    }
  }

  public class ChatMemberInfo {
    public ChatGroupMemberVO vo;
    public Sprite titleIcon;
    public Action<int> showProfile;
    public ChatMemberInfo(ChatGroupMemberVO vo, SceneAssets assets, Action<int> showProfile) {
      this.vo = vo;
      // Reads vo.title.icon_path, so every member VO needs a title, and its icon should already be
      // loaded into the assets.
      titleIcon = assets.Find<Sprite>(vo.title.icon_path);
      this.showProfile = showProfile;
    }
  }

  public class ChatMemberListView : Shared.TableViewController<List<ChatMemberInfo>> {
    public void Init(List<List<ChatMemberInfo>> tableData) {
      this.tableData = tableData;
      UpdateContents();
    }

    protected override float CellHeightAtIndex(int index) {
      return 150;
    }
  }
}
