/*
 * Checks the game's realtime client end to end against the test server's Faye endpoint. The
 * signed-in game subscribes to a channel through App.proxy.faye.client, and a separate raw
 * WebSocket publishes to that channel. The test pumps the player loop until both listeners on the
 * game side receive the message. After Unsubscribe completes, a second publish must not reach the
 * first listener. PublishFromAnotherClient opens a fresh socket for each message, so the publisher
 * is never the subscribing client.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text.Json.Nodes;
using System.Threading;
using Core;
using Example;
using LitJson;
using Xunit;

namespace Game.Tests
{
    /// <summary>Realtime: the game's Faye client against the server's Faye.</summary>
    [Collection("game")]
    public class FayeTests
    {
        private const string Channel = "/tests/faye";

        private readonly GameFixture game;

        public FayeTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void ASubscriptionReceivesWhatAnotherClientPublishesUntilItUnsubscribes()
        {
            game.SignIn();
            var received = new List<JsonData>();
            var subscription = App.proxy.faye.client.Subscribe(Channel, received.Add);
            // Nothing is published until the subscription reports that it is subscribed.
            Assert.True(Player.PumpUntil(() => subscription.subscribed));
            // A second listener on the subscribed channel is added beside the first.
            var alsoReceived = new List<JsonData>();
            App.proxy.faye.client.Subscribe(Channel, alsoReceived.Add);

            Assert.True(PublishFromAnotherClient("hello"));

            Assert.True(Player.PumpUntil(() => received.Count > 0 && alsoReceived.Count > 0));
            Assert.Equal(Channel, (string)received[0]["channel"]);
            Assert.Equal("hello", (string)received[0]["data"]["text"]);

            var unsubscribed = false;
            App.proxy.faye.client.Unsubscribe(Channel, _ => unsubscribed = true);
            Assert.True(Player.PumpUntil(() => unsubscribed));
            Assert.True(PublishFromAnotherClient("again"));

            // The second publish was accepted by the server. An empty result here therefore comes
            // from the unsubscribe and not from a lost publish. PumpUntil returns false when its
            // limit of 1 runs out.
            Assert.False(Player.PumpUntil(() => received.Count > 1, 1));
            Assert.Single(received);
        }

        /// <summary>A raw WebSocket client speaking Bayeux publishes to the channel; true when the server accepts it.</summary>
        private bool PublishFromAnotherClient(string text)
        {
            using var socket = new ClientWebSocket();
            // Swapping the scheme prefix turns the HTTP base URL into a WebSocket one, so https
            // becomes wss.
            socket.ConnectAsync(new Uri(game.server.Url.Replace("http", "ws") + "/faye"), CancellationToken.None).Wait();
            GameFixture.Send(socket, new JsonObject { ["channel"] = Channel, ["id"] = "1", ["data"] = new JsonObject { ["text"] = text } });
            var reply = GameFixture.Receive(socket, Channel);
            socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait();
            // This is the server's successful flag from the reply read on the channel.
            return (bool)reply["successful"];
        }
    }
}
