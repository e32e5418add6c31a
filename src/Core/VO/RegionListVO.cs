/*
 * Response with the regions of a dungeon tab and a shikihime_dungeons_num count.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
    [Serializable]
    public class RegionListVO : BaseVO
    {
        public List<RegionVO> regions;
        public int shikihime_dungeons_num;
    }
}
