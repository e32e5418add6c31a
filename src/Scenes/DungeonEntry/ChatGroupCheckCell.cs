/*
 * Represents one chat group row with a checkbox. Groups already notified appear checked and
 * locked.
 */
using Core;
using Core.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.DungeonEntry
{
    public class ChatGroupCheckCell : BaseScript
    {
        [SerializeField] Toggle checkBox;
        [SerializeField] Text groupName;

        [HideInInspector]
        public DungeonEntryChatGroupVO vo;

        public bool isSelected
        {
            // A checked box that is locked, because the group was already sent to, does not count
            // as selected, so such groups are not reported again.
            get { return checkBox.interactable && checkBox.isOn; }
        }

        public void Init(DungeonEntryChatGroupVO chatGroup, List<int> sentChatGroupIds)
        {
            vo = chatGroup;
            checkBox.isOn = sentChatGroupIds.Contains(chatGroup.id);
            checkBox.interactable = !sentChatGroupIds.Contains(chatGroup.id);
            groupName.text = chatGroup.name;
        }

        public void UpdateCheckBox(bool enabled, List<int> sentChatGroupIds)
        {
            checkBox.isOn = sentChatGroupIds.Contains(vo.id);
            // Groups already sent to stay checked and locked whatever the value of enabled. The
            // flag only affects the groups not yet sent to.
            checkBox.interactable = enabled && !sentChatGroupIds.Contains(vo.id);
        }
    }
}
