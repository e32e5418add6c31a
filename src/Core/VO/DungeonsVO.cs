/*
 * Response payload that holds a list of dungeons.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class DungeonsVO : BaseVO
    {
        public List<DungeonVO> dungeons;
    }
}
