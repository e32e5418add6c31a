// Stand-in for the game's server: units (list, detail, compose, evolve, custom, bless, skin) and the unit and weapon masters.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>
        /// Serves the unit routes from each user's "units" state and from the seed. WithUnit finds
        /// the signed-in user and then the unit whose id, as text, equals the {id} route value, and
        /// replies with an error when either is missing. It hands the handler the stored unit node
        /// itself, so change_avatar's write lasts, while replies mostly send DeepClone copies.
        /// PerUnit reads seed members keyed by the unit id as text and gives a copy or null, which
        /// callers turn into an empty array or a bless with shihou_point 0. Master matches the
        /// query code against the seed's master list and sets level only when it is above 0. The
        /// unit master reply also takes rarity_type from the query.
        /// </summary>
        partial void MapUnits()
        {
            UserGet("/api/units.json", (ctx, user) =>
            {
                var units = State(user, "units");
                return Ok(new JsonObject
                {
                    ["units"] = units["units"].DeepClone(),
                    ["unit_exp_masters"] = Seed("units", "unit_exp_masters"),
                    ["exp_enhancements"] = Seed("units", "exp_enhancements"),
                    ["selected_deck"] = Seed("units", "selected_deck")
                });
            });

            Get("/api/units/{id}", ctx => Task.FromResult(WithUnit(ctx, unit => Ok(unit.DeepClone()))));

            Get("/api/units/{id}/show_compose", ctx => Task.FromResult(WithUnit(ctx, unit => Ok(new JsonObject
            {
                ["unit"] = unit.DeepClone(),
                ["unit_level_masters"] = PerUnit("unit_level_masters", unit) ?? new JsonArray(),
                ["items"] = Seed("units", "items")
            }))));

            // No exp rules: the unit comes back as it is; the item must be one the player holds.
            Post("/api/units/{id}/add_exp", async ctx =>
            {
                var p = await Body(ctx);
                return WithUnit(ctx, unit =>
                {
                    if (!seed["units"]["items"].AsArray().Any(i => (int)i["id"] == (int)p["item_id"]))
                    {
                        return Error("アイテムが見つかりません。");
                    }
                    return Ok(new JsonObject { ["unit"] = unit.DeepClone(), ["add_exp"] = 0 });
                });
            });

            Get("/api/units/{id}/show_evolve", ctx => Task.FromResult(WithUnit(ctx, unit => Ok(new JsonObject
            {
                ["unit"] = unit.DeepClone(),
                ["items"] = Seed("units", "items"),
                ["evolve_items"] = PerUnit("evolve_items", unit) ?? new JsonArray()
            }))));

            // No evolve rules: the unit comes back as it is.
            Post("/api/units/{id}/evolve", async ctx =>
            {
                await Body(ctx);
                return WithUnit(ctx, unit => Ok(new JsonObject { ["unit"] = unit.DeepClone() }));
            });

            Get("/api/units/{id}/show_custom", ctx => Task.FromResult(WithUnit(ctx, unit => Ok(ShowCustom(ctx, unit)))));

            // The chosen custom is marked done and stays so for the later pages.
            Post("/api/units/{id}/add_custom", async ctx =>
            {
                var p = await Body(ctx);
                return WithUnit(ctx, unit =>
                {
                    var customs = State(CurrentUser(ctx), "units")["customs"][(string)ctx.Request.RouteValues["id"]];
                    var custom = customs?.AsArray().FirstOrDefault(c => (int)c["code"] == (int)p["custom_code"]);
                    if (custom == null)
                    {
                        return Error("特訓が見つかりません。");
                    }
                    custom["has_custom"] = true;
                    return Ok(ShowCustom(ctx, unit));
                });
            });

            Get("/api/units/{id}/show_skin", ctx => Task.FromResult(WithUnit(ctx, unit => Ok(new JsonObject { ["unit"] = unit.DeepClone() }))));

            // The unit wears the avatar sent (one of its own) from now on.
            Post("/api/units/{id}/change_avatar", async ctx =>
            {
                var p = await Body(ctx);
                return WithUnit(ctx, unit =>
                {
                    var avatar = unit["avatars"].AsArray().FirstOrDefault(a => (int)a["code"] == (int)p["avatar_code"]);
                    if (avatar == null)
                    {
                        return Error("外装が見つかりません。");
                    }
                    unit["avatar"] = avatar.DeepClone();
                    return Ok(avatar.DeepClone());
                });
            });

            Post("/api/units/{id}/change_garden_avatar", async ctx =>
            {
                var p = await Body(ctx);
                return WithUnit(ctx, unit =>
                {
                    var avatar = PerUnit("garden_avatars", unit)?.AsArray().FirstOrDefault(a => (int)a["code"] == (int)p["garden_avatar_code"]);
                    if (avatar == null)
                    {
                        return Error("外装が見つかりません。");
                    }
                    avatar["default_flg"] = (bool)p["default_flg"];
                    avatar["selected"] = true;
                    return Ok(avatar);
                });
            });

            Get("/api/units/{id}/show_bless", ctx => Task.FromResult(WithUnit(ctx, unit => Ok(Bless(unit)))));

            // No rules: the unit's bless comes back as it is.
            Post("/api/units/{id}/add_bless", async ctx =>
            {
                await Body(ctx);
                return WithUnit(ctx, unit => Ok(Bless(unit)));
            });

            // Rarity and a given level (0 is none) come back as sent.
            Get("/api/master/unit.json", ctx =>
            {
                var unit = Master(ctx, "units");
                if (unit == null)
                {
                    return Task.FromResult(Error("式姫が見つかりません。"));
                }
                unit["rarity_type"] = int.Parse(ctx.Request.Query["rarity_type"]);
                return Task.FromResult(Ok(unit));
            });

            Get("/api/master/weapon.json", ctx =>
            {
                var weapon = Master(ctx, "weapons");
                if (weapon == null)
                {
                    return Task.FromResult(Error("武器が見つかりません。"));
                }
                return Task.FromResult(Ok(weapon));
            });
        }

        /// <summary>The reply for the user's unit of the path's id; an id the user doesn't hold is an error.</summary>
        private string WithUnit(HttpContext ctx, Func<JsonNode, string> reply)
        {
            var user = CurrentUser(ctx);
            if (user == null)
            {
                return Error("ログインしてください。", StatusInvalidPlayer);
            }
            var id = (string)ctx.Request.RouteValues["id"];
            var unit = State(user, "units")["units"].AsArray().FirstOrDefault(u => ((int)u["id"]).ToString() == id);
            if (unit == null)
            {
                return Error("式姫が見つかりません。");
            }
            return reply(unit);
        }

        /// <summary>A copy of the seed's member for this unit's id, or null.</summary>
        private JsonNode PerUnit(string member, JsonNode unit)
        {
            return seed["units"][member][((int)unit["id"]).ToString()]?.DeepClone();
        }

        private JsonObject ShowCustom(HttpContext ctx, JsonNode unit)
        {
            var customs = State(CurrentUser(ctx), "units")["customs"][((int)unit["id"]).ToString()];
            return new JsonObject
            {
                ["unit"] = unit.DeepClone(),
                ["items"] = Seed("units", "items"),
                ["currency"] = Seed("units", "currency"),
                ["max_row"] = Seed("units", "max_row"),
                ["customs"] = customs?.DeepClone() ?? new JsonArray()
            };
        }

        private JsonNode Bless(JsonNode unit)
        {
            return PerUnit("blesses", unit) ?? new JsonObject { ["shihou_point"] = 0 };
        }

        /// <summary>A copy of the master of the query's code, with a given level as sent; null when the seed has none.</summary>
        private JsonNode Master(HttpContext ctx, string member)
        {
            var code = ctx.Request.Query["code"].ToString();
            var master = seed["master"][member].AsArray().FirstOrDefault(m => ((int)m["code"]).ToString() == code)?.DeepClone();
            if (master != null && int.TryParse(ctx.Request.Query["level"], out var level) && level > 0)
            {
                master["level"] = level;
            }
            return master;
        }
    }
}
