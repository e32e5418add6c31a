// Stand-in for the game's server: the catalog (units, weapons, enemies, stories, regions and their rewards).
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        private const int CatalogRewardAchieved = 1;
        private const int CatalogRewardReceived = 2;

        partial void MapCatalog()
        {
            UserGet("/api/catalogs/regions", (ctx, user) =>
            {
                return Ok(new JsonObject { ["regions"] = State(user, "catalogs")["regions"].DeepClone() });
            });

            Get("/api/catalogs/units", ctx =>
            {
                return Task.FromResult(Ok(new JsonObject { ["units"] = Seed("catalogs", "units") }));
            });

            Get("/api/catalogs/units/{code}", ctx =>
            {
                var detail = seed["catalogs"]["unit_details"].AsArray()
                    .FirstOrDefault(d => ((int)d["unit"]["code"]).ToString() == (string)ctx.Request.RouteValues["code"]);
                if (detail == null)
                {
                    return Task.FromResult(Error("ユニットが見つかりません。"));
                }
                return Task.FromResult(Ok(detail.DeepClone()));
            });

            Get("/api/catalogs/weapons", ctx =>
            {
                return Task.FromResult(Ok(new JsonObject { ["weapons"] = Seed("catalogs", "weapons") }));
            });

            Get("/api/catalogs/main_stories", ctx =>
            {
                return Task.FromResult(Ok(new JsonObject { ["regions"] = Seed("catalogs", "main_stories") }));
            });

            Get("/api/catalogs/event_stories", ctx =>
            {
                return Task.FromResult(Ok(new JsonObject { ["regions"] = Seed("catalogs", "event_stories") }));
            });

            // The region (with its completion reward state) and its enemies.
            UserGet("/api/catalogs/enemies", (ctx, user) =>
            {
                var code = ctx.Request.Query["region_code"].ToString();
                var region = FindCatalogRegion(user, code);
                var enemies = State(user, "catalogs")["enemies"].AsArray().FirstOrDefault(e => ((int)e["region_code"]).ToString() == code);
                if (region == null || enemies == null)
                {
                    return Error("地域が見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["region"] = region.DeepClone(),
                    ["catalogs"] = enemies["catalogs"].DeepClone()
                });
            });

            UserGet("/api/catalogs/enemies/{code}", (ctx, user) =>
            {
                var catalog = FindCatalogEnemy(user, ctx.Request.RouteValues["code"]);
                if (catalog == null)
                {
                    return Error("敵が見つかりません。");
                }
                return Ok(new JsonObject { ["catalog"] = catalog.DeepClone() });
            });

            // Only an achieved reward can be received; it is then marked received.
            UserPost("/api/catalogs/enemies/{code}/reward_defeat_item", (ctx, user, p) =>
            {
                var reward = FindCatalogEnemy(user, ctx.Request.RouteValues["code"])?["rewards"].AsArray()
                    .FirstOrDefault(r => (int)r["code"] == (int?)p["reward_code"]);
                if (reward == null)
                {
                    return Error("報酬が見つかりません。");
                }
                if ((int)reward["status"] != CatalogRewardAchieved)
                {
                    return Error("受け取れる報酬がありません。");
                }
                reward["status"] = CatalogRewardReceived;
                return Ok(new JsonObject { ["reward"] = reward["reward"].DeepClone() });
            });

            // Only an achieved region that is not yet complete gives its reward; it is then complete.
            UserPost("/api/catalogs/regions/{code}/reward_complete", (ctx, user, p) =>
            {
                var code = (string)ctx.Request.RouteValues["code"];
                var region = FindCatalogRegion(user, code);
                var reward = seed["catalogs"]["region_rewards"].AsArray().FirstOrDefault(r => ((int)r["region_code"]).ToString() == code);
                if (region == null || reward == null)
                {
                    return Error("報酬が見つかりません。");
                }
                if (!(bool)region["achievement_flg"] || (bool)region["complete_flg"])
                {
                    return Error("受け取れる報酬がありません。");
                }
                region["complete_flg"] = true;
                return Ok(new JsonObject { ["reward"] = reward["reward"].DeepClone() });
            });
        }

        /// <summary>The user's catalog region of this code, or null.</summary>
        private JsonNode FindCatalogRegion(User user, string code)
        {
            return State(user, "catalogs")["regions"].AsArray().FirstOrDefault(r => ((int)r["code"]).ToString() == code);
        }

        /// <summary>The user's enemy catalog entry of this code (a route value), or null.</summary>
        private JsonNode FindCatalogEnemy(User user, object code)
        {
            return State(user, "catalogs")["enemies"].AsArray()
                .SelectMany(e => e["catalogs"].AsArray())
                .FirstOrDefault(c => ((int)c["code"]).ToString() == code?.ToString());
        }
    }
}
