/*
 * Lists eight type-string constants, four for dungeon entries and four for chat, alongside a
 * serializable channel field; the chat values are short words such as "message" with no prefix.
 */
using System;
using Core.VO;

namespace Core.Faye.Message
{
    [Serializable]
    public class FayeMessage
    {
        public const string MSG_CREATE_DUNGEON_ENTRY = "create_dungeon_entry";
        public const string MSG_DELETE_DUNGEON_ENTRY = "delete_dungeon_entry";
        public const string MSG_CHANGE_DUNGEON_ENTRY = "change_dungeon_entry";
        public const string MSG_DUNGEON_ENTRY_START_BATTLE = "dungeon_entry_start_battle";

        public const string MSG_CHAT_MESSAGE = "message";
        public const string MSG_CHAT_ADD_MEMBER = "add_member";
        public const string MSG_CHAT_REMOVE_MEMBER = "remove_member";
        public const string MSG_CHAT_CHANGE_NAME = "change_name";
        public string channel;
    }
}
