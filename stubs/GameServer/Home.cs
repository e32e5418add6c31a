// Stand-in for the game's server: home, login bonuses, presents, achievements and the player's settings.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    public partial class Server
    {
        partial void MapHome()
        {
            // A scene's help on its first visit; the scene counts as visited in the next players/init.
            UserPost("/api/scene_helps/show_help", (ctx, user, p) =>
            {
                var help = seed["scene_helps"]["helps"].AsArray().FirstOrDefault(h => (int)h["scene_code"] == (int?)p["scene_code"]);
                if (help == null)
                {
                    return Error("ヘルプが見つかりません。");
                }
                var visited = user.player["visited_scene_codes"].AsArray();
                if (!visited.Any(c => (int)c == (int)help["scene_code"]))
                {
                    visited.Add((int)help["scene_code"]);
                }
                return Ok(new JsonObject { ["graphics"] = help["graphics"].DeepClone() });
            });

            UserGet("/api/home.json", (ctx, user) =>
            {
                var player = new JsonObject();
                foreach (var key in new[] { "charge_point", "rank", "stamina", "raid_point", "notification", "story", "currency" })
                {
                    player[key] = user.player[key]?.DeepClone();
                }
                player["next_achievement"] = NextAchievement(user);
                var body = Seed("home").AsObject();
                body["player"] = player;
                return Ok(body);
            });

            UserGet("/api/login_bonuses.json", (ctx, user) =>
            {
                return Ok(new JsonObject { ["login_bonuses"] = State(user, "login_bonuses")["login_bonuses"].DeepClone() });
            });

            // The bonuses not yet received are given once; a second call answers an empty list.
            UserGet("/api/login_bonuses/receive.json", (ctx, user) =>
            {
                var state = State(user, "login_bonuses");
                var received = state["received"].AsArray();
                var bonuses = state["login_bonuses"].AsArray()
                    .Where(b => !received.Any(code => (int)code == (int)b["code"]))
                    .Select(b => b.DeepClone())
                    .ToList();
                foreach (var bonus in bonuses)
                {
                    received.Add((int)bonus["code"]);
                }
                return Ok(new JsonObject
                {
                    ["reception"] = bonuses.Count > 0 ? state["reception"].DeepClone() : null,
                    ["login_bonuses"] = new JsonArray(bonuses.ToArray())
                });
            });

            UserGet("/api/presents/show_presents", (ctx, user) =>
            {
                int.TryParse(ctx.Request.Query["present_type"], out var type);
                return Ok(Presents(user, type, 0));
            });

            UserPost("/api/presents/receive", (ctx, user, p) =>
            {
                var presents = State(user, "presents")["presents"].AsArray();
                var present = presents.FirstOrDefault(x => (int)x["id"] == (int)p["present_id"]);
                if (present == null)
                {
                    return Error("プレゼントが見つかりません。");
                }
                ReceivePresent(user, present);
                return Ok(Presents(user, (int)p["present_type"], 1));
            });

            // Every present of the type sent (0: all) is received.
            UserPost("/api/presents/receive_all", (ctx, user, p) =>
            {
                var type = (int)p["present_type"];
                var presents = State(user, "presents")["presents"].AsArray()
                    .Where(x => type == 0 || (int)x["reward"]["content_type"] == type)
                    .ToList();
                foreach (var present in presents)
                {
                    ReceivePresent(user, present);
                }
                return Ok(Presents(user, type, presents.Count));
            });

            UserGet("/api/achievements", (ctx, user) =>
            {
                return Ok(Achievements(user));
            });

            // Only an achieved one can be received; it is then marked received.
            UserPost("/api/achievements/{id}/receive", (ctx, user, p) =>
            {
                var state = State(user, "achievements");
                var achievement = new[] { "normal_achievements", "daily_achievements", "weekly_achievements" }
                    .SelectMany(list => state[list].AsArray())
                    .FirstOrDefault(a => ((int)a["id"]).ToString() == (string)ctx.Request.RouteValues["id"]);
                if (achievement == null)
                {
                    return Error("実績が見つかりません。");
                }
                if ((int)achievement["status"] != AchievementAchieved)
                {
                    return Error("受け取れる報酬がありません。");
                }
                achievement["status"] = AchievementReceived;
                return Ok(Achievements(user));
            });

            // Every achieved one of the term sent (1: anytime, 2: daily, 3: weekly) is received.
            UserPost("/api/achievements/receive_all", (ctx, user, p) =>
            {
                var lists = new[] { null, "normal_achievements", "daily_achievements", "weekly_achievements" };
                var term = (int)p["term_type"];
                if (term < 1 || term >= lists.Length)
                {
                    return Error("期間が見つかりません。");
                }
                foreach (var achievement in State(user, "achievements")[lists[term]].AsArray())
                {
                    if ((int)achievement["status"] == AchievementAchieved)
                    {
                        achievement["status"] = AchievementReceived;
                    }
                }
                return Ok(Achievements(user));
            });

            // The settings are the player's player_setting, so players/init shows them.
            UserPost("/api/player_settings/update_for_battle.json", (ctx, user, p) =>
            {
                var setting = user.player["player_setting"];
                setting["battle_auto_flg"] = (bool)p["auto_flg"];
                setting["battle_speed_type"] = (int)p["speed_type"];
                setting["battle_long_tap_detail"] = (bool)p["long_tap_detail"];
                return Ok(new JsonObject { ["player_setting"] = setting.DeepClone() });
            });

            UserPost("/api/player_settings/update_for_volume.json", (ctx, user, p) =>
            {
                var setting = user.player["player_setting"];
                setting["sound_master_volume"] = (float)p["master"];
                setting["sound_bgm_volume"] = (float)p["bgm"];
                setting["sound_se_volume"] = (float)p["se"];
                setting["sound_voice_volume"] = (float)p["voice"];
                return Ok(new JsonObject { ["player_setting"] = setting.DeepClone() });
            });

            UserPost("/api/player_settings/update_ignore_charge_point_receive_notice.json", (ctx, user, p) =>
            {
                var setting = user.player["player_setting"];
                setting["ignore_charge_point_receive_notice"] = (bool)p["ignore"];
                return Ok(new JsonObject { ["player_setting"] = setting.DeepClone() });
            });

            UserGet("/api/players/battle_exists.json", (ctx, user) =>
            {
                return Ok(new JsonObject { ["exists"] = user.player["battle"] != null });
            });
        }

        private const int AchievementNotAchieved = 1;
        private const int AchievementAchieved = 2;
        private const int AchievementReceived = 3;

        /// <summary>The presents of a type (0: all) and every received one, as PresentsResVO reads them.</summary>
        private JsonObject Presents(User user, int type, int successNum)
        {
            var state = State(user, "presents");
            var presents = state["presents"].AsArray();
            return new JsonObject
            {
                ["presents"] = new JsonArray(presents.Where(x => type == 0 || (int)x["reward"]["content_type"] == type).Select(x => x.DeepClone()).ToArray()),
                ["received_presents"] = state["received_presents"].DeepClone(),
                ["num"] = presents.Count,
                ["max_num"] = (int)state["max_num"],
                ["success_num"] = successNum,
                ["fail_num"] = 0,
                ["player"] = user.player.DeepClone(),
                ["charge_point"] = user.player["charge_point"].DeepClone(),
                ["event_items"] = Seed("home", "event_items"),
                ["is_exist_presents"] = presents.Count > 0
            };
        }

        /// <summary>Moves a present to the received ones, stamped with the time.</summary>
        private void ReceivePresent(User user, JsonNode present)
        {
            var state = State(user, "presents");
            state["presents"].AsArray().Remove(present);
            present["received_at"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm");
            state["received_presents"].AsArray().Insert(0, present);
        }

        private JsonObject Achievements(User user)
        {
            var body = State(user, "achievements").DeepClone().AsObject();
            body["next_achievement"] = NextAchievement(user);
            body["player"] = user.player.DeepClone();
            return body;
        }

        /// <summary>The first achievement not yet received, or an empty one (status None).</summary>
        private JsonNode NextAchievement(User user)
        {
            var state = State(user, "achievements");
            var next = new[] { "normal_achievements", "daily_achievements", "weekly_achievements" }
                .SelectMany(list => state[list].AsArray())
                .FirstOrDefault(a => (int)a["status"] == AchievementAchieved || (int)a["status"] == AchievementNotAchieved);
            return next?.DeepClone() ?? new JsonObject { ["status"] = 0, ["rewards"] = new JsonArray() };
        }
    }
}
