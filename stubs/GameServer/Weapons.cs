// Stand-in for the game's server: weapons (list, combine, enhance, enhance guard, exchange, lock).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        partial void MapWeapons()
        {
            UserGet("/api/weapons.json", (ctx, user) =>
            {
                return Ok(new JsonObject
                {
                    ["weapons"] = State(user, "weapons")["weapons"].DeepClone(),
                    ["exp_masters"] = Seed("weapons", "exp_masters"),
                    ["max_weapon_num"] = (int)seed["weapons"]["max_weapon_num"]
                });
            });

            // Every weapon the user holds is offered as material; the client leaves out the base.
            UserGet("/api/weapons/{id}/show_combine", (ctx, user) =>
            {
                var weapon = FindWeapon(user, ctx.Request.RouteValues["id"]);
                if (weapon == null)
                {
                    return Error("武器が見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["weapon"] = weapon.DeepClone(),
                    ["material_weapons"] = State(user, "weapons")["weapons"].DeepClone(),
                    ["exp_masters"] = Seed("weapons", "exp_masters")
                });
            });

            // The base weapon as it is; add_exp is what the materials' exp_to_combine add up to.
            UserPost("/api/weapons/combine", (ctx, user, p) =>
            {
                var weapon = FindWeapon(user, p["base_weapon_id"]);
                var materials = p["material_weapon_ids"]?.AsArray().Select(id => FindWeapon(user, id)).ToList() ?? new List<JsonNode>();
                if (weapon == null || materials.Count == 0 || materials.Contains(null))
                {
                    return Error("武器が見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["weapon"] = weapon.DeepClone(),
                    ["add_exp"] = materials.Sum(m => (int)m["exp_to_combine"])
                });
            });

            // The lock flag is kept per user, so the next list shows it.
            UserPost("/api/weapons/{id}/toggle_lock", (ctx, user, p) =>
            {
                var weapon = FindWeapon(user, ctx.Request.RouteValues["id"]);
                if (weapon == null)
                {
                    return Error("武器が見つかりません。");
                }
                weapon["locked"] = !(bool)weapon["locked"];
                return Ok(new JsonObject { ["weapon"] = weapon.DeepClone() });
            });

            UserGet("/api/weapons/{id}/show_enhance.json", (ctx, user) =>
            {
                var weapon = FindWeapon(user, ctx.Request.RouteValues["id"]);
                if (weapon == null)
                {
                    return Error("武器が見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["weapon"] = weapon.DeepClone(),
                    ["currency"] = Seed("weapons", "currency"),
                    ["enhance_master"] = Seed("weapons", "enhance_master"),
                    ["items"] = Seed("weapons", "items")
                });
            });

            // No draw here: the outcome is the seed's.
            UserPost("/api/weapons/{id}/enhance", (ctx, user, p) =>
            {
                var weapon = FindWeapon(user, ctx.Request.RouteValues["id"]);
                if (weapon == null)
                {
                    return Error("武器が見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["succeeded"] = (bool)seed["weapons"]["enhance_succeeded"],
                    ["weapon"] = weapon.DeepClone()
                });
            });

            // Only the guard item comes back with the player's charge points.
            UserPost("/api/players/buy_enhance_guard", (ctx, user, p) =>
            {
                var guard = Seed("weapons", "items").AsArray().Where(i => (int)i["code"] == (int)p["item_code"] && (int)i["item_type"] == 8).ToList();
                if (guard.Count == 0)
                {
                    return Error("アイテムが見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["charge_point"] = user.player["charge_point"].DeepClone(),
                    ["items"] = new JsonArray(guard.Select(i => i.DeepClone()).ToArray())
                });
            });

            Get("/api/weapons/exchange_list.json", ctx =>
            {
                return Task.FromResult(Ok(Seed("weapons", "currency")));
            });

            // The weapons sent are given up, so the reply's list and the next one leave them out, and
            // their exchange values are added to the currency.
            UserPost("/api/weapons/exchange", (ctx, user, p) =>
            {
                var exchanged = p["weapon_ids"]?.AsArray().Select(id => FindWeapon(user, id)).ToList() ?? new List<JsonNode>();
                if (exchanged.Count == 0 || exchanged.Contains(null))
                {
                    return Error("武器が見つかりません。");
                }
                var before = Seed("weapons", "currency");
                var after = new JsonObject
                {
                    ["gold"] = (int)before["gold"] + exchanged.Sum(w => (int)w["exchange_gold"]),
                    ["silver"] = (int)before["silver"] + exchanged.Sum(w => (int)w["exchange_silver"]),
                    ["bronze"] = (int)before["bronze"] + exchanged.Sum(w => (int)w["exchange_bronze"])
                };
                var weapons = State(user, "weapons")["weapons"].AsArray();
                exchanged.ForEach(w => weapons.Remove(w));
                return Ok(new JsonObject
                {
                    ["before_currency"] = before,
                    ["after_currency"] = after,
                    ["exchange_num"] = exchanged.Count,
                    ["weapons"] = weapons.DeepClone(),
                    ["max_weapon_num"] = (int)seed["weapons"]["max_weapon_num"]
                });
            });
        }

        /// <summary>The user's weapon of this id (a route value or a JSON number), or null.</summary>
        private JsonNode FindWeapon(User user, object id)
        {
            return State(user, "weapons")["weapons"].AsArray().FirstOrDefault(w => ((int)w["id"]).ToString() == id?.ToString());
        }
    }
}
