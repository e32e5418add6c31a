using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Core;
using Example;
using GameServer;
using Shared;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One server stand-in on a free loopback port and one App, booted as the example boots it, for
    /// all the tests (the game's App and configuration are process-wide, so the tests run in turn).
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly Server server;

        public GameFixture()
        {
            StandInHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            server = Server.Start("http://127.0.0.1:0");
            Player.Boot(server.AccessPointUrl);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>The server's user of the saved uuid.</summary>
        public User User
        {
            get { return server.users[Uuid.Instance.uuid]; }
        }

        /// <summary>Another player, made on the server; it acts through the server's paths with its own session.</summary>
        public User NewPlayer(string name)
        {
            var user = new User { uuid = Guid.NewGuid().ToString(), player = server.seed["player"].DeepClone().AsObject() };
            user.player["id"] = server.users.Values.Max(u => (int)u.player["id"]) + 1;
            user.player["name"] = name;
            server.users[user.uuid] = user;
            return user;
        }

        /// <summary>Posts as that player; answers the reply's status.</summary>
        public int PostAs(User user, string path, JsonObject body)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, server.Url + path)
            {
                Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")
            };
            request.Headers.Add("Cookie", "session=" + user.uuid);
            var reply = http.Send(request).Content.ReadAsStringAsync().Result;
            return (int)JsonNode.Parse(reply)["head"]["status"];
        }

        /// <summary>Another client's subscription, in raw Bayeux over WebSocket: handshake, subscribe, connect.</summary>
        public ClientWebSocket Subscribe(string channel)
        {
            var socket = new ClientWebSocket();
            socket.ConnectAsync(new Uri(server.Url.Replace("http", "ws") + "/faye"), CancellationToken.None).Wait();
            Send(socket, new JsonObject { ["channel"] = "/meta/handshake", ["version"] = "1.0", ["supportedConnectionTypes"] = new JsonArray("websocket"), ["id"] = "1" });
            var clientId = (string)Receive(socket, "/meta/handshake")["clientId"];
            Send(socket, new JsonObject { ["channel"] = "/meta/subscribe", ["clientId"] = clientId, ["subscription"] = channel, ["id"] = "2" });
            Assert.True((bool)Receive(socket, "/meta/subscribe")["successful"]);
            Send(socket, new JsonObject { ["channel"] = "/meta/connect", ["clientId"] = clientId, ["connectionType"] = "websocket", ["id"] = "3" });
            return socket;
        }

        public static void Send(ClientWebSocket socket, JsonObject message)
        {
            socket.SendAsync(Encoding.UTF8.GetBytes(new JsonArray(message).ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
        }

        /// <summary>The next message on the channel, within ten seconds.</summary>
        public static JsonNode Receive(ClientWebSocket socket, string channel)
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var buffer = new byte[65536];
            while (true)
            {
                var result = socket.ReceiveAsync(buffer, timeout.Token).Result;
                foreach (var message in JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count)).AsArray())
                {
                    if ((string)message["channel"] == channel)
                    {
                        return message;
                    }
                }
            }
        }

        /// <summary>Sets a serialized private field, as a scene would.</summary>
        public static void SetField(Type type, object target, string name, object value)
        {
            type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// A view as its prefab holds it (the prefabs are not in the source): on an inactive object,
        /// each empty serialized field of the game's own components that takes a component or an
        /// object gets a child of that name (its component filled in turn), a list of them ten, a
        /// list of sprites ten named "0" to "9"; then the object wakes.
        /// </summary>
        public static GameObject Prefab(params Type[] components)
        {
            var go = new GameObject(components[0].Name);
            go.SetActive(false);
            foreach (var type in components)
            {
                Fill(go.AddComponent(type), 0);
            }
            go.SetActive(true);
            return go;
        }

        private static void Fill(Component component, int depth)
        {
            for (var type = component.GetType(); depth < 8 && type.Assembly == typeof(App).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                    {
                        continue;
                    }
                    var fieldType = field.FieldType;
                    if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) && typeof(UnityEngine.Object).IsAssignableFrom(fieldType.GetGenericArguments()[0]))
                    {
                        var list = (IList)(field.GetValue(component) ?? Activator.CreateInstance(fieldType));
                        for (var i = list.Count; i < 10; i++)
                        {
                            list.Add(Part(fieldType.GetGenericArguments()[0], field.Name + i, i.ToString(), component, depth));
                        }
                        field.SetValue(component, list);
                    }
                    else if (field.GetValue(component) == null)
                    {
                        field.SetValue(component, Part(fieldType, field.Name, field.Name, component, depth));
                    }
                }
            }
        }

        private static object Part(Type type, string name, string spriteName, Component owner, int depth)
        {
            if (type == typeof(Sprite))
            {
                return new Sprite { name = spriteName };
            }
            if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract))
            {
                return null;
            }
            var child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type))
            {
                return type == typeof(GameObject) ? child : child.transform;
            }
            var part = child.AddComponent(type);
            Fill(part, depth + 1);
            return part;
        }

        /// <summary>Signs in as the example does, unless a player of a user the server knows is signed in.</summary>
        public void SignIn()
        {
            if (App.core.player == null || !server.users.ContainsKey(Uuid.Instance.uuid))
            {
                Assert.Null(Run(Player.SignIn));
            }
        }

        /// <summary>Pumps frames until the promise settles; returns its value or throws its error.</summary>
        public static T Await<T>(IPromise<T> promise)
        {
            var done = false;
            var value = default(T);
            Exception error = null;
            promise.Done(v => { value = v; done = true; });
            promise.Catch(e => { error = e; done = true; });
            Assert.True(Player.PumpUntil(() => done), "the promise did not settle");
            if (error != null)
            {
                throw error;
            }
            return value;
        }

        /// <summary>Runs a coroutine that settles an SPromise; returns the error it was rejected with, or null.</summary>
        public static Exception Run(Func<SPromise, IEnumerator> routine)
        {
            var promise = new SPromise();
            Exception error = null;
            promise.Catch(e => error = e);
            Assert.True(Player.Run(routine(promise)), "the coroutine did not end");
            return error;
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
