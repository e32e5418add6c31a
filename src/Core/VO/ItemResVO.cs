/*
 * Response wrapper holding the item list returned by the item endpoints.
 */
using System.Collections.Generic;

namespace Core.VO
{
    public class ItemResVO : BaseVO
    {
        public List<ItemVO> items;
    }
}
