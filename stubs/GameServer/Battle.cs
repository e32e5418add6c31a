// Stand-in for the game's server: the battle server (a WebSocket at /battle, no battle rules) and the battle results.
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The close code that the client's BattleClient reads as an error.</summary>
        public const int BattleCloseError = 4999;

        partial void MapBattle()
        {
            // Each command is answered with the messages that seed/battle.json holds for its name, in
            // order; a reply with a close code then closes the socket with it (4000 is the Win code).
            // A command that the seed doesn't hold closes it with the Error code.
            app.Map("/battle", async (HttpContext ctx) =>
            {
                if (!ctx.WebSockets.IsWebSocketRequest)
                {
                    ctx.Response.StatusCode = 400;
                    return;
                }
                using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
                var path = ctx.Request.Path + ctx.Request.QueryString;
                while (ws.State == WebSocketState.Open)
                {
                    var text = await BattleReceive(ws);
                    if (text == null)
                    {
                        break;
                    }
                    var command = JsonNode.Parse(text).AsObject();
                    lock (requests)
                    {
                        requests.Add(new Request { method = "WS", path = path, body = (JsonObject)command.DeepClone() });
                    }
                    var reply = seed["battle"]["replies"][(string)command["command"] ?? ""];
                    if (reply == null)
                    {
                        await ws.CloseAsync((WebSocketCloseStatus)BattleCloseError, "unknown command", CancellationToken.None);
                        break;
                    }
                    foreach (var message in reply["messages"].AsArray())
                    {
                        await ws.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    if (reply["close"] != null)
                    {
                        await ws.CloseAsync((WebSocketCloseStatus)(int)reply["close"], null, CancellationToken.None);
                        break;
                    }
                }
            });

            // The player's latest battle, of the dungeon it was fought in; taking it ends the battle.
            UserGet("/api/battle_results", (ctx, user) =>
            {
                user.player["battle"] = null;
                user.player["status"] = PlayerStatusNormal;
                return Ok(State(user, "battle_results")["battle_result"].DeepClone());
            });

            UserGet("/api/battle_results/exists", (ctx, user) =>
            {
                return Ok(new JsonObject { ["exists"] = Seed("battle_results", "exists") });
            });
        }

        /// <summary>One text message from the client, or null when it closes.</summary>
        private static async Task<string> BattleReceive(WebSocket ws)
        {
            var buffer = new byte[8192];
            var text = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await ws.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await ws.CloseOutputAsync(result.CloseStatus ?? WebSocketCloseStatus.Empty, null, CancellationToken.None);
                    return null;
                }
                text.Write(buffer, 0, result.Count);
            }
            while (!result.EndOfMessage);
            return Encoding.UTF8.GetString(text.ToArray());
        }
    }
}
