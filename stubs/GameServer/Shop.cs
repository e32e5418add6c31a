// Stand-in for the game's server: gacha banners and draws, shops and the daily shop, in-app purchases (packages, age check, purchase and its completion, payment history).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        // PurchaseData.STATE as the client reads it.
        private const int PurchaseDistributed = 400;
        private const int PurchaseComplete = 401;

        partial void MapShop()
        {
            UserGet("/api/gachas.json", (ctx, user) => Ok(new JsonObject
            {
                ["charge_point"] = user.player["charge_point"]?.DeepClone(),
                ["gachas"] = Seed("gachas", "gachas")
            }));

            // No draw odds: every draw answers the seed's results, with the button drawn with.
            UserPost("/api/gachas/draw.json", (ctx, user, p) =>
            {
                var gacha = seed["gachas"]["gachas"].AsArray().FirstOrDefault(g => (int)g["code"] == (int)p["gacha_code"]);
                var button = gacha?["buttons"].AsArray().FirstOrDefault(b => (int)b["position"] == (int)p["position"]);
                if (button == null)
                {
                    return Error("召喚が見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["results"] = Seed("gachas", "results"),
                    ["tutorial"] = user.player["tutorial"]?.DeepClone(),
                    ["button"] = button.DeepClone(),
                    ["charge_point"] = user.player["charge_point"]?.DeepClone()
                });
            });

            UserGet("/api/shops.json", (ctx, user) => Ok(new JsonObject
            {
                ["shops"] = new JsonArray(seed["shops"]["shops"].AsArray().Select(s => ShopOf(user, s)).ToArray()),
                ["navi"] = Seed("shops", "navi")
            }));

            UserGet("/api/shops/shop_item.json", (ctx, user) =>
            {
                var item = FindShopItem(seed["shops"]["shops"].AsArray().FirstOrDefault(s => (int)s["code"] == ShopQuery(ctx, "shop_code")), ShopQuery(ctx, "shop_item_code"));
                return item == null ? Error("商品が見つかりません。") : Ok(ShopItemDetail(item));
            });

            UserGet("/api/shops/{code:int}.json", (ctx, user) =>
            {
                var shop = seed["shops"]["shops"].AsArray().FirstOrDefault(s => ((int)s["code"]).ToString() == (string)ctx.Request.RouteValues["code"]);
                return shop == null ? Error("ショップが見つかりません。") : Ok(new JsonObject { ["shop"] = ShopOf(user, shop) });
            });

            UserPost("/api/shops/buy.json", (ctx, user, p) =>
            {
                var shop = seed["shops"]["shops"].AsArray().FirstOrDefault(s => (int)s["code"] == (int)p["shop_code"]);
                var item = FindShopItem(shop, (int)p["shop_item_code"]);
                if (item == null)
                {
                    return Error("商品が見つかりません。");
                }
                return Ok(new JsonObject { ["shop"] = ShopOf(user, shop), ["shop_item"] = item.DeepClone() });
            });

            UserGet("/api/daily_shops/show.json", (ctx, user) => Ok(ShopOf(user, seed["shops"]["daily_shop"])));

            UserGet("/api/daily_shops/shop_item.json", (ctx, user) =>
            {
                var item = FindShopItem(seed["shops"]["daily_shop"], ShopQuery(ctx, "shop_item_code"));
                return item == null ? Error("商品が見つかりません。") : Ok(ShopItemDetail(item));
            });

            UserPost("/api/daily_shops/buy.json", (ctx, user, p) =>
            {
                var item = FindShopItem(seed["shops"]["daily_shop"], (int)p["shop_item_code"]);
                if (item == null)
                {
                    return Error("商品が見つかりません。");
                }
                return Ok(new JsonObject { ["shop"] = ShopOf(user, seed["shops"]["daily_shop"]), ["shop_item"] = item.DeepClone() });
            });

            UserGet("/api/iaps.json", (ctx, user) =>
            {
                var iap = State(user, "iaps");
                return Ok(new JsonObject
                {
                    ["packages"] = Seed("iaps", "packages"),
                    ["age_verification_flg"] = iap["age_verification_flg"].DeepClone(),
                    ["monthly_price"] = iap["monthly_price"].DeepClone(),
                    ["overage_flg"] = iap["overage_flg"].DeepClone()
                });
            });

            UserPost("/api/iaps/check_product", (ctx, user, p) =>
            {
                return FindPackage((string)p["product_id"]) == null
                    ? Error("商品が見つかりません。")
                    : Ok(new JsonObject { ["available_flg"] = true, ["message"] = "" });
            });

            // The seed's answer; the player's later package lists show it as checked.
            UserPost("/api/iaps/age_verification", (ctx, user, p) =>
            {
                var iap = State(user, "iaps");
                var answer = Seed("iaps", "age_verification");
                iap["age_verification_flg"] = true;
                iap["monthly_price"] = answer["monthly_price"].DeepClone();
                iap["overage_flg"] = answer["overage_flg"].DeepClone();
                return Ok(answer);
            });

            // A store transaction is distributed once (the package's points are given) and waits
            // for its completion; one already completed answers Complete.
            UserPost("/api/iaps/purchase.json", (ctx, user, p) =>
            {
                var package = FindPackage((string)p["product_id"]);
                var transactionId = (string)p["transaction_id"];
                if (package == null || string.IsNullOrEmpty(transactionId))
                {
                    return Error("商品が見つかりません。");
                }
                var transactions = State(user, "iaps")["transactions"].AsObject();
                if (!transactions.ContainsKey(transactionId))
                {
                    var points = seed["iaps"]["charge_points"][(string)p["product_id"]];
                    var chargePoint = user.player["charge_point"];
                    chargePoint["paid_point"] = (int)chargePoint["paid_point"] + (int)points["paid_point"];
                    chargePoint["free_point"] = (int)chargePoint["free_point"] + (int)points["free_point"];
                    transactions[transactionId] = new JsonObject { ["product_id"] = (string)p["product_id"], ["completed"] = false };
                }
                var transaction = transactions[transactionId];
                return Ok(new JsonObject
                {
                    ["state"] = (bool)transaction["completed"] ? PurchaseComplete : PurchaseDistributed,
                    ["transaction_code"] = transactionId,
                    ["package"] = package.DeepClone()
                });
            });

            UserPost("/api/iaps/complete.json", (ctx, user, p) =>
            {
                var iap = State(user, "iaps");
                var transaction = iap["transactions"][(string)p["store_transaction_id"] ?? ""];
                if (transaction == null || (bool)transaction["completed"])
                {
                    return Error("購入情報が見つかりません。");
                }
                transaction["completed"] = true;
                var package = FindPackage((string)transaction["product_id"]);
                var points = seed["iaps"]["charge_points"][(string)transaction["product_id"]];
                iap["histories"].AsArray().Add(new JsonObject
                {
                    ["name"] = (string)package["name"],
                    ["price"] = (int)package["price"],
                    ["paid_point"] = (int)points["paid_point"],
                    ["free_point"] = (int)points["free_point"],
                    ["complete_at"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm")
                });
                return Ok(new JsonObject { ["player"] = user.player.DeepClone(), ["package"] = package.DeepClone() });
            });

            UserGet("/api/iaps/histories", (ctx, user) => Ok(new JsonObject { ["histories"] = State(user, "iaps")["histories"].DeepClone() }));
        }

        private static int ShopQuery(HttpContext ctx, string key)
        {
            return int.TryParse(ctx.Request.Query[key].ToString(), out var value) ? value : 0;
        }

        /// <summary>A shop of the seed, with the player's own currencies and charge points.</summary>
        private static JsonNode ShopOf(User user, JsonNode shop)
        {
            var copy = shop.DeepClone();
            copy["currencies"] = user.player["currency"]?.DeepClone();
            copy["charge_point"] = user.player["charge_point"]?.DeepClone();
            return copy;
        }

        private static JsonNode FindShopItem(JsonNode shop, int shopItemCode)
        {
            return shop?["shop_items"].AsArray().FirstOrDefault(i => (int)i["shop_item_code"] == shopItemCode);
        }

        // purchasable_num: as many as the player can still get.
        private static JsonObject ShopItemDetail(JsonNode item)
        {
            return new JsonObject
            {
                ["purchasable_num"] = (int)item["gettable_num"],
                ["additional_description"] = (string)item["additional_description"],
                ["warning_text"] = (string)item["warning_text"]
            };
        }

        private JsonNode FindPackage(string productId)
        {
            return seed["iaps"]["packages"].AsArray().FirstOrDefault(x => (string)x["product_id"] == productId);
        }
    }
}
