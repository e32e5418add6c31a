/*
 * Panel for the player's chat groups. Init stores the list VO, looks up the parent ChatScene,
 * hooks the create button to ChatScene.CreateChatGroup with AddChatGroup as its callback, sets the
 * count text and fills the list. AddChatGroup updates both the VO list, which drives the count,
 * and the list view. UpdateChatGroup rebuilds the rows without scrolling to the top and leaves the
 * VO and count text as they are. Clicking a group selects it in the scene and plays the decide
 * sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Core.VO;
using Core;

namespace Scenes.Chat {
  public class ChatGroupView : BaseScript {
    [SerializeField] private Text chatGroupNum;
    [SerializeField] private Button groupCreateButton;
    [SerializeField] private ChatGroupListView listView;

    private ChatGroupListVO chatGroupListVO;
    private ChatScene scene;
    private int maxMemberNum;
    public void Init(ChatGroupListVO vo) {
      chatGroupListVO = vo;
      maxMemberNum = vo.max_member_num;
      // The button and toggle callbacks use scene, so Init must run before either can fire.
      scene = GetComponentInParent<ChatScene>();
      groupCreateButton.SetListener(() => {
        scene.CreateChatGroup(AddChatGroup);
      });
      SetChatGroupNum();
      listView.Init(vo.chat_groups.Select(chatGroup => new ChatGroupInfo(chatGroup, OnClickToggle, maxMemberNum)).ToList());
    }

    public void AddChatGroup(ChatGroupVO vo) {
      // The VO list is updated first, so SetChatGroupNum counts the new group.
      chatGroupListVO.chat_groups.Add(vo);
      SetChatGroupNum();
      listView.AddChatGroup(new ChatGroupInfo(vo, OnClickToggle, maxMemberNum));
    }

    public void UpdateChatGroup(List<ChatGroupVO> chatGroups) {
      listView.Init(chatGroups.Select(chatGroup => new ChatGroupInfo(chatGroup, OnClickToggle, maxMemberNum)).ToList(), false);
    }

    private void SetChatGroupNum() {
      // For example, 3 joined groups with a maximum of 5 gives "参加グループ  3/5".
      chatGroupNum.text = string.Format("参加グループ  {0}/{1}", chatGroupListVO.chat_groups.Count, chatGroupListVO.max_chat_group_num);
    }

    private void OnClickToggle(int id) {
        scene.SelectChatGroup(id);
        scene.cri.Play((int)Jalriren.Cri.CriConsts.SeSystem.Decide);
    }

    public void Show() {
      SetActive(true);
    }

    public void Hide() {
      SetActive(false);
    }

  }
}
