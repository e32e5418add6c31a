/*
 * Response payload that holds the item master list.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class ItemMastersVO : BaseVO
    {
        public List<ItemMasterVO> items;
    }
}
