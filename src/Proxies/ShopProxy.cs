/*
 * Wraps the shop endpoints for two kinds of shop: regular shops addressed by shop code, and a
 * daily shop addressed only by item code. Lists and item details are fetched with GET, and item
 * details pass their codes as query options. Purchases POST a JSON body built from a private param
 * class. Every method returns the loader's promise without touching the result.
 */
using System;
using System.Collections.Generic;

using Shared;

using Core;
using Core.VO;

namespace Proxies
{
    /// <summary>
    /// ショップのAPIを処理します
    /// </summary>
    public class ShopProxy : BaseProxy
    {

        /// <summary>
        /// [GET] ショップ一覧の取得
        /// </summary>
        public Promise<ShopsResVO> Shops()
        {
            // shops.json
            var response = App.loader.GetJsonPromise<ShopsResVO>($"/api/shops.json");
            return response;
        }
        /// <summary>
        /// Fetches one shop, with its code placed in the path. For example, code 5 requests
        /// /api/shops/5.json.
        /// </summary>
        public Promise<ShopResVO> Shop(int shopCode)
        {
            // shops.json
            var response = App.loader.GetJsonPromise<ShopResVO>($"/api/shops/{shopCode}.json");
            return response;
        }

        /// <summary>
        /// [GET] ショップアイテム詳細の取得
        /// </summary>
        public Promise<ShopItemResVO> ShopItem(int shopCode, int shopItemCode)
        {
            // Both codes are sent as query options rather than in the path. For example, shop 5
            // and item 12 send `shop_code` "5" and `shop_item_code` "12".
            var options = new Dictionary<string, string>
            {
                { "shop_code", shopCode.ToString() },
                { "shop_item_code", shopItemCode.ToString() },
            };

            var response = App.loader.GetJsonPromise<ShopItemResVO>($"/api/shops/shop_item.json", options);
            return response;
        }

        /// <summary>
        /// Purchase body: which shop, which item in that shop, and how many to buy.
        /// </summary>
        [Serializable]
        private class PurchaseParam : BaseParam
        {
            public int shop_code;
            public int shop_item_code;
            public int num;

            public PurchaseParam(int shopCode, int shopItemCode, int num)
            {
                shop_code = shopCode;
                shop_item_code = shopItemCode;
                this.num = num;
            }
        }
        /// <summary>
        /// [POST] ショップ購入
        /// </summary>
        public Promise<ShopPurchaseResVO> Purchase(int shopCode, int shopItemCode, int num)
        {
            // buy.PurchaseParam
            var param = new PurchaseParam(shopCode, shopItemCode, num).json;
            // buy.json
            var response = App.loader.PostJsonPromise<ShopPurchaseResVO>($"/api/shops/buy.json", param);
            // Resolves to a `ShopPurchaseResVO`, which holds a shop and a shop item.
            return response;
        }

        /// <summary>
        /// [GET] デイリーショップ一覧の取得
        /// </summary>
        public Promise<ShopVO> DailyShop()
        {
            // daily_shops/show.json
            var response = App.loader.GetJsonPromise<ShopVO>($"/api/daily_shops/show.json");
            // Unlike `Shops`, the daily shop reply is a bare `ShopVO` rather than a wrapper
            // response.
            return response;
        }

        /// <summary>
        /// [GET] デイリーショップアイテム詳細の取得
        /// </summary>
        public Promise<ShopItemResVO> DailyShopItem(int shopItemCode)
        {
            // Only the item code is sent; there is no shop code, unlike `ShopItem`.
            var options = new Dictionary<string, string>
            {
                { "shop_item_code", shopItemCode.ToString() },
            };

            var response = App.loader.GetJsonPromise<ShopItemResVO>($"/api/daily_shops/shop_item.json", options);
            return response;
        }

        /// <summary>
        /// This body has no `shop_code`, because the daily endpoints take only the item code and a
        /// count.
        /// </summary>
        [Serializable]
        private class DailyShopPurchaseParam : BaseParam
        {
            public int shop_item_code;
            public int num;

            public DailyShopPurchaseParam(int shopItemCode, int num)
            {
                shop_item_code = shopItemCode;
                this.num = num;
            }
        }
        /// <summary>
        /// [POST] デイリーショップ購入
        /// </summary>
        public Promise<ShopPurchaseResVO> PurchaseDailyShopItem(int shopItemCode, int num)
        {
            // daily_shops/buy.PurchaseParam
            var param = new DailyShopPurchaseParam(shopItemCode, num).json;
            // daily_shops/buy.json
            var response = App.loader.PostJsonPromise<ShopPurchaseResVO>($"/api/daily_shops/buy.json", param);
            // Resolves to the same `ShopPurchaseResVO` type as a regular `Purchase`.
            return response;
        }
    }
}
