/*
 * Response carrying one tips string, fetched for a dungeon or in general.
 */
using System;

namespace Core.VO
{
    [Serializable]
    public class TipsResVO: BaseVO
    {
        public string tips;
    }
}
