/*
 * Shows chat friends in a table where each row holds up to two ChatMemberInfo entries. The row
 * cell fills its first cells and hides the rest. The list view stores the row data, refreshes, and
 * uses a fixed row height of 150.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using System.Linq;

namespace Scenes.Chat {
  public class ChatFriendListItem : Shared.TableViewCell<List<ChatMemberInfo>>{
    [SerializeField] private List<ChatPlayerCell> cells;

    private const int ColNum = 2;

    public override void UpdateContent(List<ChatMemberInfo> infos) {
      // 余りのセルは非表示にする
      for(int i = 0; i < ColNum; i++) {
        // For example, a last row with one entry shows cells[0] and hides cells[1]; cells must
        // hold at least ColNum entries.
        if(i < infos.Count) {
          cells[i].Init(infos[i]);
          cells[i].SetActive(true);
        } else {
          cells[i].SetActive(false);
        }
      }
    }
  }

  public class ChatFriendListView : Shared.TableViewController<List<ChatMemberInfo>> {
    public void Init(List<List<ChatMemberInfo>> tableData) {
      this.tableData = tableData;
      UpdateContents();
    }

    public void UpdateStatus() {
      // Refreshes with false instead of Init's default call, for status-only updates.
      UpdateContents(false);
    }

    protected override float CellHeightAtIndex(int index) {
      return 150;
    }
  }
}
