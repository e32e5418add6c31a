/*
 * Checks the gacha, shop, daily shop and in-app purchase proxies against the fixture's server,
 * comparing the request bodies and query strings they sent with the value objects they return, and
 * checks the ShopUtil and ResourceView display helpers on hand-built objects. Each test signs in
 * through the fixture, then reads a list first, because later calls use codes and items taken from
 * it. Failures are read through GameFixture.Await, which rethrows the exception a promise was
 * rejected with, so the server's message can be compared.
 */
using System;
using System.Linq;
using Core;
using Core.VO;
using Scenes;
using Scenes.Shop;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Gacha, shops and the daily shop, in-app purchases.</summary>
    [Collection("game")]
    public class ShopTests
    {
        /// <summary>
        /// The shared fixture of the "game" collection, whose server and signed-in player persist
        /// between tests.
        /// </summary>
        private readonly GameFixture game;

        /// <summary>
        /// xUnit supplies the collection's fixture; this class does not own it.
        /// </summary>
        public ShopTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheGachaListLoadsAndADrawSendsTheBannerAndButton()
        {
            game.SignIn();
            var list = GameFixture.Await(App.proxy.gachaProxy.Availables());
            Assert.Equal(new[] { 1, 2 }, list.gachas.Select(g => g.code));
            Assert.Equal((int)game.User.player["charge_point"]["free_point"], list.charge_point.free_point);
            // Only the last three characters of each image path are compared, one path for each
            // expected button.
            Assert.Equal(new[] { "1_1", "1_2", "2_1" }, list.ButtonImagePaths().Select(p => p.Substring(p.Length - 3)));

            var gacha = list.gachas[0];
            // The second button of the first gacha, so the draw must send that button's position
            // and not the first one's.
            var button = gacha.buttons[1];
            var res = GameFixture.Await(App.proxy.gachaProxy.Draw(gacha.code, button.position));

            var sent = game.server.LastRequest("/api/gachas/draw.json").body;
            Assert.Equal(gacha.code, (int)sent["gacha_code"]);
            Assert.Equal(button.position, (int)sent["position"]);
            Assert.Equal(button.position, res.button.position);
            Assert.True(res.results[0].IsNewUnit());
            Assert.Equal("桜", res.results[0].GetRewardForView().name);
            Assert.True(res.results[1].HasUnitEvolved());
            Assert.Equal("椿の欠片", res.results[1].GetRewardForView().name);
            Assert.Single(res.GetCharNameAssetNames());

            // Position 9 is not one of the gacha's buttons, so the draw must fail; any exception
            // type is accepted.
            Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.gachaProxy.Draw(gacha.code, 9)));
        }

        [Fact]
        public void AShopItemIsBoughtAndAnUnknownItemCodeIsAnError()
        {
            game.SignIn();
            var shops = GameFixture.Await(App.proxy.shop.Shops()).shops;
            Assert.Equal(new[] { 1, 2 }, shops.Select(s => s.code));

            var shop = GameFixture.Await(App.proxy.shop.Shop(shops[0].code)).shop;
            var item = shop.AvailableItems[0];
            var detail = GameFixture.Await(App.proxy.shop.ShopItem(shop.code, item.shop_item_code));
            // The query carries shop code 1 and item code 11, taken from the first shop and its
            // first available item.
            Assert.Equal("/api/shops/shop_item.json?shop_code=1&shop_item_code=11", game.server.LastRequest("/api/shops/shop_item.json").path);
            Assert.Equal("一日三枚まで交換できます。", detail.additional_description);

            var bought = GameFixture.Await(App.proxy.shop.Purchase(shop.code, item.shop_item_code, 2));
            var sent = game.server.LastRequest("/api/shops/buy.json").body;
            Assert.Equal(shop.code, (int)sent["shop_code"]);
            Assert.Equal(item.shop_item_code, (int)sent["shop_item_code"]);
            Assert.Equal(2, (int)sent["num"]);
            Assert.Equal(item.shop_item_code, bought.shop_item.shop_item_code);
            // The item and the shop come from the purchase reply, so the currency is read from
            // what the server returned.
            var info = new ShopItemInfo(bought.shop_item, bought.shop, new SceneAssets(), null);
            Assert.Equal(ShopVO.CurrencyType.Currency, info.currencyType);

            // Item code 999 is not in the shop, and the server's error message reaches the caller
            // through Await.
            var error = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.shop.Purchase(shop.code, 999, 1)));
            Assert.Equal("商品が見つかりません。", error.Message);
        }

        [Fact]
        public void ADailyShopItemIsBought()
        {
            game.SignIn();
            var daily = GameFixture.Await(App.proxy.shop.DailyShop());
            // Single also asserts that the daily shop has exactly one available item.
            var item = daily.AvailableItems.Single();
            var detail = GameFixture.Await(App.proxy.shop.DailyShopItem(item.shop_item_code));
            Assert.Equal("/api/daily_shops/shop_item.json?shop_item_code=901", game.server.LastRequest("/api/daily_shops/shop_item.json").path);
            Assert.Equal(item.additional_description, detail.additional_description);

            var bought = GameFixture.Await(App.proxy.shop.PurchaseDailyShopItem(item.shop_item_code, 1));
            var sent = game.server.LastRequest("/api/daily_shops/buy.json").body;
            Assert.Equal(item.shop_item_code, (int)sent["shop_item_code"]);
            Assert.Equal(1, (int)sent["num"]);
            Assert.Equal("経験の書", bought.shop_item.name);
            // A daily shop item is paid in the currency that its own prices name.
            var info = new ShopItemInfo(bought.shop_item, bought.shop, new SceneAssets(), null);
            Assert.Equal(ShopVO.CurrencyType.ChargePoint, info.currencyType);
        }

        [Fact]
        public void TheAgeCheckLoads()
        {
            // Resetting the saved uuid makes SignIn sign in again when the server does not know
            // the new uuid, so the package list is read for a player whose age has not been
            // checked.
            Uuid.Instance.Reset();
            game.SignIn();
            var list = GameFixture.Await(App.proxy.iap.PackageList());
            Assert.False(list.age_verification_flg);
            Assert.Equal(new[] { "point_60", "point_500" }, list.packages.Select(p => p.product_id));
            Assert.Equal("￥980", list.packages[1].PriceLabel);
            Assert.Equal("あと2日", list.packages[1].LeftDayLabel);

            // The year and month are sent as ints in the body, and the reply here is not over age.
            var age = GameFixture.Await(App.proxy.iap.AgeVerification(2010, 4));
            var sent = game.server.LastRequest("/api/iaps/age_verification").body;
            Assert.Equal(2010, (int)sent["year"]);
            Assert.Equal(4, (int)sent["month"]);
            Assert.False(age.overage_flg);

            // After the check, the list reports the verification as done and echoes the same
            // over-age flag.
            list = GameFixture.Await(App.proxy.iap.PackageList());
            Assert.True(list.age_verification_flg);
            Assert.Equal(age.overage_flg, list.overage_flg);
        }

        [Fact]
        public void ShopUtilShowsTheStockThePeriodAndTheTypeOfAnItem()
        {
            game.SignIn();
            var shops = GameFixture.Await(App.proxy.shop.Shops()).shops;
            // The first shop's first item shows a daily stock and a period, its second item shows
            // neither, and the second shop's first item shows a stock with no daily limit.
            var limited = new ShopItemInfo(shops[0].shop_items[0], shops[0], new SceneAssets(), null);
            var plain = new ShopItemInfo(shops[0].shop_items[1], shops[0], new SceneAssets(), null);
            var once = new ShopItemInfo(shops[1].shop_items[0], shops[1], new SceneAssets(), null);
            var remain = LabelObject("RemainNum");
            var period = LabelObject("Period");
            // ShowType writes into this Text directly, unlike the other two helpers, which look up
            // a child "Text".
            var type = new GameObject("Type").AddComponent<Text>();
            try
            {
                ShopUtil.ShowRemainNum(remain, limited);
                Assert.True(remain.activeSelf);
                Assert.Equal("本日残り2個", remain.FindDeep<Text>("Text").text);
                ShopUtil.ShowRemainNum(remain, once);
                Assert.Equal("残り1個", remain.FindDeep<Text>("Text").text);
                ShopUtil.ShowRemainNum(remain, plain);
                // An item with no stock limit hides the label object instead of emptying its text.
                Assert.False(remain.activeSelf);

                ShopUtil.ShowPeriod(period, limited.shopItem.period);
                Assert.True(period.activeSelf);
                Assert.Equal("あと3日", period.FindDeep<Text>("Text").text);
                ShopUtil.ShowPeriod(period, plain.shopItem.period);
                Assert.False(period.activeSelf);

                ShopUtil.ShowType(type, limited);
                Assert.Equal("アイテム", type.text);
                ShopUtil.ShowType(type, plain);
                Assert.Equal(string.Empty, type.text);
            }
            finally
            {
                UnityEngine.Object.Destroy(remain);
                UnityEngine.Object.Destroy(period);
                UnityEngine.Object.Destroy(type.gameObject);
            }
        }

        [Fact]
        public void APaidPointPriceThePlayerCannotPayIsDrawnRed()
        {
            game.SignIn();
            var daily = GameFixture.Await(App.proxy.shop.DailyShop());
            // The daily item is priced in paid points only, as the shop's detail page shows it.
            var info = new ShopItemInfo(daily.AvailableItems.Single(), daily, new SceneAssets(), null);
            // Prefab gives ResourceView a child per field, so a "NeedNum" text is placed below its
            // "paidChargePoint" child for ShowNeedNum to color.
            var go = GameFixture.Prefab(typeof(ResourceView));
            var price = new GameObject("NeedNum").AddComponent<Text>();
            price.transform.SetParent(go.FindDeep("paidChargePoint").transform);
            try
            {
                var view = go.GetComponent<ResourceView>();
                // The number of items the player's paid points cover, price per item times count;
                // asking for one more must turn the price red and asking for exactly this many
                // must leave it white.
                var affordable = App.core.player.charge_point.paid_point / info.shopItem.paid_charge_point_num;
                view.ShowNeedNum(info, affordable + 1);
                Assert.Equal(0xf13333ffu.ToColor(), price.color);
                view.ShowNeedNum(info, affordable);
                Assert.Equal(Color.white, price.color);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
            }
        }

        /// <summary>An object with a child "Text", as the shop's cells hold their labels.</summary>
        private static GameObject LabelObject(string name)
        {
            // The child is named "Text" because the helpers find their label with FindDeep by that
            // name.
            var label = new GameObject(name);
            new GameObject("Text").AddComponent<Text>().transform.SetParent(label.transform);
            return label;
        }
    }
}
