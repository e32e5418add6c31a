/*
 * Response shapes for the shop list, a single shop, shop item details and purchase results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{

    [Serializable]
    public class ShopsResVO : BaseVO
    {
        public List<ShopVO> shops;
        public NpcVO navi;

        public List<string> GetItemAssetNames(List<string> existKeys)
        {
            // Flattens every shop's `has_items` into one list of icon paths, in shop order and
            // then item order. Duplicates are kept.
            return shops.SelectMany(s => s.has_items.Select(i => i.icon_path)).ToList();
        }
    }

    [Serializable]
    public class ShopResVO : BaseVO
    {
        public ShopVO shop;
    }

    [Serializable]
    public class ShopItemResVO : BaseVO
    {
        public int purchasable_num;
        public string additional_description;
        public string warning_text;
    }

    [Serializable]
    public class ShopPurchaseResVO : BaseVO
    {
        public ShopVO shop;
        public ShopItemVO shop_item;

    }

}
