// Stand-in for the game's server: the access point, users and players (start, sign-in, transfer, tutorial).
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
        /// Serves the client's start-up and sign-in routes: the access point, account creation and
        /// login, transfer codes, player registration, tutorial steps and the initial titles. The
        /// access point reply is marked expired when the version query can't be parsed or is below
        /// the seed's min_version. Accounts sit in the shared users dictionary keyed by uuid, and a
        /// new one gets the seed player with id set to the user count plus one. Login sets a
        /// session cookie holding that uuid. The UserGet and UserPost handlers get a user and
        /// change its player object in place, so registration, tutorial and transfer changes show
        /// up in later replies such as players/init.
        /// </summary>
        private void MapStart()
        {
            // The client asks with its version and build; below the seed's minimum it is told Expired.
            Get("/access_point.json", ctx =>
            {
                var ap = seed["access_point"];
                var version = ctx.Request.Query["version"].ToString();
                var expired = !Version.TryParse(version, out var v) || v < Version.Parse((string)ap["min_version"]);
                var body = new JsonObject
                {
                    ["api_host"] = Url,
                    ["site_host"] = Url + "/site",
                    ["asset_host"] = Url,
                    ["assets_version"] = AssetsVersion,
                    ["environment"] = (int)ap["environment"],
                    ["status"] = expired ? (int)ap["status_expired"] : (int)ap["status_normal"],
                    ["message"] = expired ? (string)ap["expired_message"] : ""
                };
                return Task.FromResult(Ok(body, (string)seed["server"]["default_crypt_key"]));
            });

            Post("/api/users.json", ctx =>
            {
                var user = new User { uuid = Guid.NewGuid().ToString(), player = Seed("player").AsObject() };
                user.player["id"] = users.Count + 1;
                users[user.uuid] = user;
                return Task.FromResult(Ok(new JsonObject { ["uuid"] = user.uuid }));
            });

            Get("/api/users/login", ctx =>
            {
                var uuid = ctx.Request.Query["uuid"].ToString();
                if (!users.TryGetValue(uuid, out var user))
                {
                    return Task.FromResult(Error("ユーザーが見つかりません。", StatusInvalidPlayer));
                }
                ctx.Response.Headers.Append("Set-Cookie", "session=" + uuid + "; path=/");
                return Task.FromResult(Ok(new JsonObject
                {
                    ["assets_version"] = AssetsVersion,
                    ["created_player"] = (int)user.player["register_status"] != 0
                }));
            });

            UserPost("/api/users/publish_transfer_code.json", (ctx, user, p) =>
            {
                if ((string)p["password"] != (string)p["password_confirm"] || string.IsNullOrEmpty((string)p["password"]))
                {
                    return Error("パスワードが一致しません。");
                }
                user.transfer_code = Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
                user.transfer_password = (string)p["password"];
                return Ok(new JsonObject { ["transfer_code"] = user.transfer_code });
            });

            // The account of the code (its player and state) moves to the uuid that asks; the old uuid
            // no longer signs in, and the code is used up.
            UserPost("/api/users/transfer_player.json", (ctx, user, p) =>
            {
                var from = users.Values.FirstOrDefault(u => u.transfer_code != null && u.transfer_code == (string)p["transfer_code"]);
                if (from == null || from.transfer_password != (string)p["password"])
                {
                    return Error("引き継ぎコードまたはパスワードが違います。");
                }
                users.Remove(from.uuid);
                from.uuid = user.uuid;
                users[from.uuid] = from;
                from.transfer_code = null;
                return Ok(new JsonObject { ["new_player_id"] = (int)from.player["id"] });
            });

            UserGet("/api/players/init.json", (ctx, user) =>
            {
                return Ok(new JsonObject
                {
                    ["player"] = user.player.DeepClone(),
                    ["faye_url"] = Url.Replace("http", "ws") + "/faye",
                    ["story"] = user.player["story"]?.DeepClone()
                });
            });

            // Registration: the name and initial title as sent; the tutorial starts at its first step.
            UserPost("/api/players.json", (ctx, user, p) =>
            {
                var title = seed["titles"]["titles"].AsArray().FirstOrDefault(t => (int)t["code"] == (int)p["title_code"]);
                if (title == null)
                {
                    return Error("称号が見つかりません。");
                }
                user.player["name"] = (string)p["name"];
                user.player["title"] = title.DeepClone();
                user.player["register_status"] = 2;
                user.player["tutorial"] = seed["tutorials"]["tutorials"][0].DeepClone();
                return Ok(new JsonObject { ["player"] = user.player.DeepClone() });
            });

            UserGet("/api/players/current_tutorial.json", (ctx, user) =>
            {
                return Ok(user.player["tutorial"]?.DeepClone() ?? new JsonObject { ["code"] = 0 });
            });

            // The step after the one sent; after the last one the tutorial code is 0 (finished).
            UserPost("/api/players/go_next_tutorial", (ctx, user, p) =>
            {
                var steps = seed["tutorials"]["tutorials"].AsArray().ToList();
                var index = steps.FindIndex(t => (int)t["code"] == (int)p["tutorial_code"]);
                if (index < 0)
                {
                    return Error("チュートリアルが見つかりません。");
                }
                var next = index + 1 < steps.Count ? steps[index + 1].DeepClone() : new JsonObject { ["code"] = 0 };
                user.player["tutorial"] = next.DeepClone();
                return Ok(next);
            });

            Get("/api/titles/initial_titles", ctx =>
            {
                return Task.FromResult(Ok(Seed("titles")));
            });
        }
    }
}
