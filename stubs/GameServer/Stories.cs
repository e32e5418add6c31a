// Stand-in for the game's server: stories (show, add to the player's progress) and unit episodes.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        partial void MapStories()
        {
            Post("/api/stories/show_story.json", async ctx =>
            {
                var p = await Body(ctx);
                var entry = FindStory(p["code"]);
                if (entry == null)
                {
                    return Error("ストーリーが見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["story"] = entry["story"].DeepClone(),
                    ["skip_flg"] = (bool)entry["skip_flg"]
                });
            });

            // The story sent becomes the player's story progress (without its scenes), so the next
            // players/init shows it.
            UserPost("/api/stories/add_story.json", (ctx, user, p) =>
            {
                var entry = FindStory(p["code"]);
                if (entry == null)
                {
                    return Error("ストーリーが見つかりません。");
                }
                var story = entry["story"].DeepClone().AsObject();
                story.Remove("scenes");
                user.player["story"] = story;
                return Ok(new JsonObject { ["player"] = user.player.DeepClone() });
            });

            Post("/api/episodes/show_episode.json", async ctx =>
            {
                var p = await Body(ctx);
                var episode = seed["episodes"]["episodes"].AsArray().FirstOrDefault(e => (int)e["code"] == (int?)p["code"]);
                if (episode == null)
                {
                    return Error("エピソードが見つかりません。");
                }
                return Ok(new JsonObject { ["episode"] = episode.DeepClone() });
            });
        }

        /// <summary>The seed's story entry (story and skip_flg) of this code, or null.</summary>
        private JsonNode FindStory(JsonNode code)
        {
            return seed["stories"]["stories"].AsArray().FirstOrDefault(s => (int)s["story"]["code"] == (int?)code);
        }
    }
}
