/*
 * Response for creating a room: the target dungeon and the chat groups offered with it.
 */
using System.Collections.Generic;

namespace Core.VO
{
    public class NewRoomVO : BaseVO
    {
        public DungeonVO dungeon;
        public List<DungeonEntryChatGroupVO> chat_groups;
    }
}
