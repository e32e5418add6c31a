// Stand-in for the game's server: decks (list, update, rename, select) and items (list, stamina items, masters, item dungeons, use a stamina or raid-point item).
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        private const int ItemTypeAp = 5;
        private const int ItemTypeRp = 6;

        partial void MapDecksAndItems()
        {
            // The user's decks as saved and renamed, with the units and weapons they can hold.
            UserGet("/api/decks", (ctx, user) =>
            {
                return Ok(State(user, "decks").DeepClone());
            });

            // The slots as sent, in order; each id is 0 (empty) or one the seed holds.
            UserPost("/api/decks/{id}/update", (ctx, user, p) =>
            {
                var deck = DeckOf(user, ctx);
                var slots = p["deck_units"]?.AsArray();
                if (deck == null)
                {
                    return Error("デッキが見つかりません。");
                }
                var deckUnits = deck["deck_units"].AsArray();
                if (slots == null || slots.Count != deckUnits.Count)
                {
                    return Error("デッキの枠の数が違います。");
                }
                var units = seed["decks"]["units"].AsArray();
                var weapons = seed["decks"]["weapons"].AsArray();
                foreach (var slot in slots)
                {
                    if (!HoldsOrEmpty(units, slot["unit_id"]) || !HoldsOrEmpty(units, slot["sub_unit_id"]) || !HoldsOrEmpty(weapons, slot["weapon_id"]))
                    {
                        return Error("式姫または武器が見つかりません。");
                    }
                }
                for (var i = 0; i < slots.Count; i++)
                {
                    deckUnits[i]["unit_id"] = (int)slots[i]["unit_id"];
                    deckUnits[i]["sub_unit_id"] = (int)slots[i]["sub_unit_id"];
                    deckUnits[i]["weapon_id"] = (int)slots[i]["weapon_id"];
                }
                return Ok(deck.DeepClone());
            });

            UserPost("/api/decks/{id}/change_name", (ctx, user, p) =>
            {
                var deck = DeckOf(user, ctx);
                if (deck == null)
                {
                    return Error("デッキが見つかりません。");
                }
                deck["name"] = (string)p["new_name"];
                return Ok(new JsonObject { ["deck"] = deck.DeepClone() });
            });

            // The deck named is the one selected; the others are not.
            UserPost("/api/decks/{id}/select", (ctx, user, p) =>
            {
                var deck = DeckOf(user, ctx);
                if (deck == null)
                {
                    return Error("デッキが見つかりません。");
                }
                var decks = State(user, "decks")["decks"].AsArray();
                foreach (var d in decks)
                {
                    d["selected"] = d == deck;
                }
                return Ok(new JsonObject
                {
                    ["decks"] = new JsonArray(decks.Select(d => (JsonNode)new JsonObject { ["id"] = (int)d["id"], ["selected"] = (bool)d["selected"] }).ToArray())
                });
            });

            // The items the user holds, each with its count as used.
            UserGet("/api/items", (ctx, user) =>
            {
                return Ok(new JsonObject { ["items"] = State(user, "items")["items"].DeepClone() });
            });

            UserGet("/api/items/stamina_items", (ctx, user) =>
            {
                return Ok(new JsonObject { ["items"] = StaminaItems(user) });
            });

            Get("/api/items/masters", ctx =>
            {
                return Task.FromResult(Ok(Seed("item_masters")));
            });

            // The dungeons where the item is found.
            Get("/api/items/dungeon_list.json", ctx =>
            {
                var code = ctx.Request.Query["item_code"].ToString();
                var list = seed["item_dungeons"]["item_dungeons"].AsArray().FirstOrDefault(l => ((int)l["item_code"]).ToString() == code);
                if (list == null)
                {
                    return Task.FromResult(Error("アイテムが見つかりません。"));
                }
                return Task.FromResult(Ok(new JsonObject { ["dungeons"] = list["dungeons"].DeepClone() }));
            });

            // The item's count goes down by the number used; the gauges are the player's as they are
            // (no recovery rules here).
            UserPost("/api/items/use_stamina_item", (ctx, user, p) => UseItem(user, p, ItemTypeAp));
            UserPost("/api/items/use_raid_point_item", (ctx, user, p) => UseItem(user, p, ItemTypeRp));
        }

        private JsonNode DeckOf(User user, HttpContext ctx)
        {
            var id = ctx.Request.RouteValues["id"]?.ToString();
            return State(user, "decks")["decks"].AsArray().FirstOrDefault(d => ((int)d["id"]).ToString() == id);
        }

        private static bool HoldsOrEmpty(JsonArray held, JsonNode id)
        {
            return id != null && ((int)id == 0 || held.Any(h => (int)h["id"] == (int)id));
        }

        private JsonArray StaminaItems(User user)
        {
            var items = State(user, "items")["items"].AsArray();
            return new JsonArray(items.Where(i => (int)i["item_type"] == ItemTypeAp || (int)i["item_type"] == ItemTypeRp).Select(i => i.DeepClone()).ToArray());
        }

        private string UseItem(User user, JsonObject p, int itemType)
        {
            var num = (int?)p["num"] ?? 0;
            var item = State(user, "items")["items"].AsArray().FirstOrDefault(i => (int)i["code"] == ((int?)p["item_code"] ?? 0) && (int)i["item_type"] == itemType);
            if (item == null || num <= 0 || (int)item["num"] < num)
            {
                return Error("アイテムが足りません。");
            }
            item["num"] = (int)item["num"] - num;
            return Ok(new JsonObject
            {
                ["items"] = StaminaItems(user),
                ["charge_point"] = user.player["charge_point"].DeepClone(),
                ["stamina"] = user.player["stamina"].DeepClone(),
                ["raid_point"] = user.player["raid_point"].DeepClone()
            });
        }
    }
}
