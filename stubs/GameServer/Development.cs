// Stand-in for the game's server: the development paths (dummy login as the player of a user id).
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        partial void MapDevelopment()
        {
            // A user's id is the id of the player made with it; the session becomes that user's, as users/login sets it.
            Get("/api/development/dummy_login", ctx =>
            {
                int.TryParse(ctx.Request.Query["user_id"].ToString(), out var userId);
                var user = users.Values.FirstOrDefault(u => (int)u.player["id"] == userId);
                if (user == null)
                {
                    return Task.FromResult(Error("ユーザーが見つかりません。"));
                }
                ctx.Response.Headers.Append("Set-Cookie", "session=" + user.uuid + "; path=/");
                return Task.FromResult(Ok(new JsonObject
                {
                    ["assets_version"] = AssetsVersion,
                    ["created_player"] = (int)user.player["register_status"] != 0
                }));
            });
        }
    }
}
