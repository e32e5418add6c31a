// Stand-in for the game's Faye server: Bayeux over WebSocket at /faye (handshake, connect, subscribe,
// unsubscribe, disconnect, publish). /meta/connect is held like a long poll and answered, after the
// messages published to the client's channels, when one arrives or the advice timeout runs out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        /// <summary>How long a /meta/connect is held, in milliseconds; sent as the advice timeout.</summary>
        public const int FayeTimeout = 30000;

        private readonly object fayeLock = new object();
        private readonly Dictionary<string, FayeClient> fayeClients = new Dictionary<string, FayeClient>();

        private class FayeClient
        {
            public readonly HashSet<string> channels = new HashSet<string>();
            public readonly List<JsonNode> pending = new List<JsonNode>();
            public FayeSocket socket;
            public JsonObject heldConnect;
        }

        private class FayeSocket
        {
            public WebSocket ws;
            public readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Delivers data to every client subscribed to the channel, e.g. /dungeon_entries/3 or a
        /// chat group's channel, as {"channel": channel, "data": data}.
        /// </summary>
        public void Publish(string channel, JsonNode data)
        {
            var flush = new List<FayeClient>();
            lock (fayeLock)
            {
                foreach (var client in fayeClients.Values.Where(c => c.channels.Contains(channel)))
                {
                    client.pending.Add(new JsonObject { ["channel"] = channel, ["data"] = data?.DeepClone() });
                    flush.Add(client);
                }
            }
            foreach (var client in flush)
            {
                _ = AnswerConnect(client, null);
            }
        }

        private void MapFaye()
        {
            app.Map("/faye", async (HttpContext ctx) =>
            {
                if (!ctx.WebSockets.IsWebSocketRequest)
                {
                    ctx.Response.StatusCode = 400;
                    return;
                }
                var socket = new FayeSocket { ws = await ctx.WebSockets.AcceptWebSocketAsync() };
                try
                {
                    await FayeReceive(socket);
                }
                finally
                {
                    lock (fayeLock)
                    {
                        foreach (var client in fayeClients.Values.Where(c => c.socket == socket))
                        {
                            client.socket = null;
                            client.heldConnect = null;
                        }
                    }
                }
            });
        }

        private async Task FayeReceive(FayeSocket socket)
        {
            var buffer = new byte[8192];
            while (socket.ws.State == WebSocketState.Open)
            {
                var text = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ws.ReceiveAsync(buffer, CancellationToken.None);
                    text.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    break;
                }
                // The client sends one message object, or a batch; "[]" is its keep-alive ping.
                var node = JsonNode.Parse(Encoding.UTF8.GetString(text.ToArray()));
                var messages = node is JsonArray batch ? batch.Select(m => m.AsObject()).ToList() : new List<JsonObject> { node.AsObject() };
                var replies = new JsonArray();
                foreach (var message in messages)
                {
                    var reply = HandleFaye(message, socket);
                    if (reply != null)
                    {
                        replies.Add(reply);
                    }
                }
                if (replies.Count > 0)
                {
                    await FayeSend(socket, replies);
                }
            }
        }

        /// <summary>The reply to one message, or null when it is a connect held for later.</summary>
        private JsonObject HandleFaye(JsonObject message, FayeSocket socket)
        {
            var channel = (string)message["channel"];
            var clientId = (string)message["clientId"];
            var reply = new JsonObject { ["channel"] = channel, ["id"] = message["id"]?.DeepClone() };
            FayeClient client;
            lock (fayeLock)
            {
                if (channel == "/meta/handshake")
                {
                    clientId = Guid.NewGuid().ToString("N");
                    fayeClients[clientId] = new FayeClient();
                    reply["version"] = "1.0";
                    // The handshake ignores the connection types the client offers and always
                    // answers websocket alone, unlike a Faye server, which also supports
                    // long-polling and other transports.
                    reply["supportedConnectionTypes"] = new JsonArray("websocket");
                    reply["clientId"] = clientId;
                    reply["successful"] = true;
                    reply["advice"] = FayeAdvice("retry");
                    return reply;
                }
                if (clientId == null || !fayeClients.TryGetValue(clientId, out client))
                {
                    if (!channel.StartsWith("/meta/"))
                    {
                        // A publish needs no client of this server.
                        client = null;
                    }
                    else
                    {
                        reply["successful"] = false;
                        reply["error"] = "401:" + clientId + ":Unknown client";
                        reply["advice"] = FayeAdvice("handshake");
                        return reply;
                    }
                }
                reply["clientId"] = clientId;
                reply["successful"] = true;
                switch (channel)
                {
                    case "/meta/connect":
                        reply["advice"] = FayeAdvice("retry");
                        client.socket = socket;
                        client.heldConnect = reply;
                        break;
                    case "/meta/subscribe":
                        // Any subscription name is accepted here, including /meta/ and /service/
                        // channels, unlike Faye, which answers such a subscribe with a 403
                        // channel-forbidden error.
                        client.channels.Add((string)message["subscription"]);
                        reply["subscription"] = message["subscription"].DeepClone();
                        return reply;
                    case "/meta/unsubscribe":
                        client.channels.Remove((string)message["subscription"]);
                        reply["subscription"] = message["subscription"].DeepClone();
                        return reply;
                    case "/meta/disconnect":
                        fayeClients.Remove(clientId);
                        break;
                    default:
                        break;
                }
            }
            if (channel == "/meta/connect")
            {
                _ = AnswerConnect(client, null);
                _ = Task.Delay(FayeTimeout).ContinueWith(_ => AnswerConnect(client, reply));
                return null;
            }
            if (channel == "/meta/disconnect")
            {
                // A held connect is answered too, so the client stops waiting for it.
                _ = AnswerConnect(client, client.heldConnect);
                return reply;
            }
            Publish(channel, message["data"]);
            return reply;
        }

        /// <summary>
        /// Answers the client's held connect after its pending messages: at once when there are some,
        /// or when the timeout for that very connect (timedOut) has run out.
        /// </summary>
        private Task AnswerConnect(FayeClient client, JsonObject timedOut)
        {
            var batch = new JsonArray();
            FayeSocket socket;
            lock (fayeLock)
            {
                var connect = client.heldConnect;
                if (connect == null || (timedOut == null ? client.pending.Count == 0 : connect != timedOut))
                {
                    return Task.CompletedTask;
                }
                foreach (var message in client.pending)
                {
                    batch.Add(message);
                }
                batch.Add(connect);
                client.pending.Clear();
                client.heldConnect = null;
                socket = client.socket;
            }
            return FayeSend(socket, batch);
        }

        private static JsonObject FayeAdvice(string reconnect)
        {
            return new JsonObject { ["reconnect"] = reconnect, ["interval"] = 0, ["timeout"] = FayeTimeout };
        }

        private static async Task FayeSend(FayeSocket socket, JsonArray batch)
        {
            await socket.sending.WaitAsync();
            try
            {
                if (socket.ws.State == WebSocketState.Open)
                {
                    await socket.ws.SendAsync(Encoding.UTF8.GetBytes(batch.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            finally
            {
                socket.sending.Release();
            }
        }
    }
}
