/*
 * Shows shop items as a table. Show keeps the full list, and ShowShopItems narrows it to one tab's
 * items (or all items for TabType.None) before refreshing. Tab changes therefore refilter the
 * stored list rather than rebuild it.
 */
using System.Collections.Generic;
using System.Linq;
using Core.VO;

namespace Scenes.Shop
{
	public class ShopItemListView : Shared.TableViewController<ShopItemInfo>
	{
		List<ShopItemInfo> allData;

		public void Show (List<ShopItemInfo> tableData, ShopItemVO.TabType tabType, bool scrollTop)
		{
			allData = tableData;
			ShowShopItems (scrollTop, tabType);
			gameObject.SetActive (true);
		}

        public void ShowShopItems (bool scrollTop, ShopItemVO.TabType tabType)
        {
            if (tabType == ShopItemVO.TabType.None) {
                tableData = allData;
            } else {
                tableData = allData
                        .Where (info => info.shopItem.tabType == tabType)
                        .ToList ();
            }

            UpdateContents (scrollTop);
		}

        /// <summary>
        /// Every row has the same fixed height.
        /// </summary>
        protected override float CellHeightAtIndex(int index)
        {
            return 142f;
        }
	}
}
