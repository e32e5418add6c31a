/*
 * Lists chat groups. ChatGroupInfo bundles a group VO, a click callback and the member cap. The
 * cell shows the name, the member count against the cap, a selected marker that compares the group
 * with ChatScene.selectedGroupId, and an unread icon. The list view either replaces its data or
 * appends one group, with a row height of 105.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using System;
using System.Linq;

namespace Scenes.Chat {
  public class ChatGroupCell : Shared.TableViewCell<ChatGroupInfo>{
    [SerializeField] private Text groupName;
    [SerializeField] private Text memberNum;
    [SerializeField] private Button button;
    [SerializeField] private Image selected;
    [SerializeField] private Image chatIcon;
    [SerializeField] private Image unreadIcon;
    private ChatScene scene;
    public override void UpdateContent(ChatGroupInfo info) {
      // The parent ChatScene is found once and cached; it is needed for the selection check below.
      if(scene == null) scene = GetComponentInParent<ChatScene>();

      groupName.text = info.vo.name;
      memberNum.text = string.Format("メンバー {0}/{1}", info.vo.members.Count, info.maxMemberNum);
      // The listener is rebound on every update, so a cell that now shows a different group
      // reports that group's id.
      button.SetListener(() => {
        info.onClickToggle(info.vo.id);
      });
      // Selection is read from the scene on each update, so a refresh after selecting moves the
      // marker.
      selected.SetActive(scene.selectedGroupId == info.vo.id);
      unreadIcon.SetActive(info.vo.unread_flg);
    }
  }

  public class ChatGroupInfo {
    public ChatGroupVO vo;
    public Action<int> onClickToggle;
    public int maxMemberNum;
    public ChatGroupInfo(ChatGroupVO vo, Action<int> onClickToggle, int maxMemberNum) {
      this.vo = vo;
      this.onClickToggle = onClickToggle;
      this.maxMemberNum = maxMemberNum;
    }
  }

  public class ChatGroupListView : Shared.TableViewController<ChatGroupInfo>{
    public void Init(List<ChatGroupInfo> tableData, bool scrollTop = true) {
      this.tableData = tableData;
      // scrollTop is passed straight to UpdateContents; ChatGroupView passes false when it
      // rebuilds rows.
      UpdateContents(scrollTop);
    }
    public void AddChatGroup(ChatGroupInfo chatGroup) {
      // Appends to the list given to Init and refreshes with false, the value Init uses for a
      // rebuild that does not scroll to the top.
      tableData.Add(chatGroup);
      UpdateContents(false);
    }

    protected override float CellHeightAtIndex(int index) {
      return 105;
    }
  }
}
