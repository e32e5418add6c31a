/*
 * Response wrapping the dungeon list returned for a tab, or for a tab and region.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.VO
{
    [Serializable]
    public class DungeonListVO : BaseVO
    {
        public List<DungeonVO> dungeons;
    }
}
