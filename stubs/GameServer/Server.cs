// Stand-in for the game's server: a plain HTTP server on 127.0.0.1 that answers the access point and
// the API paths from the seed JSON files beside it, in the head/body form that the client's
// AppLoader reads. No game rules; it keeps only the state that a later reply must show.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public partial class Server
    {
        public const int StatusSuccess = 0;
        public const int StatusError = 1;
        public const int StatusInvalidPlayer = 4;

        private WebApplication app;

        /// <summary>The server's own address, e.g. http://127.0.0.1:5080.</summary>
        public string Url { get; private set; }

        /// <summary>The access point's address, which the client's App.ApUrl is set to.</summary>
        public string AccessPointUrl
        {
            get { return Url + "/access_point.json"; }
        }

        /// <summary>The seed files, by name, as read at start; a test may change them.</summary>
        public readonly Dictionary<string, JsonNode> seed = new Dictionary<string, JsonNode>();

        /// <summary>Users by uuid.</summary>
        public readonly Dictionary<string, User> users = new Dictionary<string, User>();

        /// <summary>The file that keeps the users between starts; with none they live in memory only.</summary>
        private string usersFile;

        public static Server Start(string url, string usersFile = null)
        {
            var server = new Server { usersFile = usersFile };
            server.LoadUsers();
            server.Run(url);
            return server;
        }

        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
            var file = args.Length > 1 ? args[1] : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "game-server-standin", "users.json");
            var server = Start(url, file);
            Console.WriteLine("game server stand-in on " + server.Url + "; access point " + server.AccessPointUrl);
            server.app.WaitForShutdown();
        }

        private void LoadUsers()
        {
            if (usersFile == null || !File.Exists(usersFile))
            {
                return;
            }
            foreach (var entry in JsonNode.Parse(File.ReadAllText(usersFile)).AsObject())
            {
                var user = new User
                {
                    uuid = entry.Key,
                    player = entry.Value["player"].DeepClone().AsObject(),
                    transfer_code = (string)entry.Value["transfer_code"],
                    transfer_password = (string)entry.Value["transfer_password"]
                };
                foreach (var state in entry.Value["state"].AsObject())
                {
                    user.state[state.Key] = state.Value?.DeepClone();
                }
                users[user.uuid] = user;
            }
        }

        private void SaveUsers()
        {
            if (usersFile == null)
            {
                return;
            }
            var root = new JsonObject();
            foreach (var user in users.Values)
            {
                var state = new JsonObject();
                foreach (var entry in user.state)
                {
                    state[entry.Key] = entry.Value?.DeepClone();
                }
                root[user.uuid] = new JsonObject
                {
                    ["player"] = user.player.DeepClone(),
                    ["transfer_code"] = user.transfer_code,
                    ["transfer_password"] = user.transfer_password,
                    ["state"] = state
                };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(usersFile));
            File.WriteAllText(usersFile, root.ToJsonString());
        }

        public void Stop()
        {
            app.StopAsync().Wait();
        }

        private void Run(string url)
        {
            var seedDir = Path.Combine(AppContext.BaseDirectory, "seed");
            foreach (var file in Directory.GetFiles(seedDir, "*.json"))
            {
                seed[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(File.ReadAllText(file));
            }

            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            app = builder.Build();
            app.UseWebSockets();
            MapStart();
            MapFaye();
            MapAssets();
            MapHome();
            MapUnits();
            MapWeapons();
            MapDecksAndItems();
            MapDungeons();
            MapBattle();
            MapStories();
            MapCatalog();
            MapShop();
            MapSocial();
            MapGarden();
            MapDevelopment();
            app.StartAsync().Wait();
            Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
        }

        // The paths of each job, in a file of their own.
        partial void MapHome();
        partial void MapUnits();
        partial void MapWeapons();
        partial void MapDecksAndItems();
        partial void MapDungeons();
        partial void MapBattle();
        partial void MapStories();
        partial void MapCatalog();
        partial void MapShop();
        partial void MapSocial();
        partial void MapGarden();
        partial void MapDevelopment();

        /// <summary>What the client sent, in order: method, path with query, and the JSON body.</summary>
        public readonly List<Request> requests = new List<Request>();

        private void Get(string path, Func<HttpContext, Task<string>> handler)
        {
            app.MapGet(path, Logged(handler));
        }

        private void Post(string path, Func<HttpContext, Task<string>> handler)
        {
            app.MapPost(path, Logged(handler));
        }

        /// <summary>A GET path for a signed-in user; without a session it answers the invalid-player status.</summary>
        private void UserGet(string path, Func<HttpContext, User, string> handler)
        {
            Get(path, ctx =>
            {
                var user = CurrentUser(ctx);
                return Task.FromResult(user == null ? Error("ログインしてください。", StatusInvalidPlayer) : handler(ctx, user));
            });
        }

        /// <summary>A POST path for a signed-in user, with the posted JSON.</summary>
        private void UserPost(string path, Func<HttpContext, User, JsonObject, string> handler)
        {
            Post(path, async ctx =>
            {
                var user = CurrentUser(ctx);
                var p = await Body(ctx);
                return user == null ? Error("ログインしてください。", StatusInvalidPlayer) : handler(ctx, user, p);
            });
        }

        private Func<HttpContext, Task<string>> Logged(Func<HttpContext, Task<string>> handler)
        {
            return async ctx =>
            {
                var reply = await handler(ctx);
                lock (requests)
                {
                    SaveUsers();
                    requests.Add(new Request
                    {
                        method = ctx.Request.Method,
                        path = ctx.Request.Path + ctx.Request.QueryString,
                        body = ctx.Items["body"] as JsonObject
                    });
                }
                return reply;
            };
        }

        /// <summary>The last request whose path starts with this one.</summary>
        public Request LastRequest(string path)
        {
            lock (requests)
            {
                return requests.LastOrDefault(r => r.path.StartsWith(path));
            }
        }

        /// <summary>
        /// A user's own copy of a seed file, made on first use: the state that later replies show.
        /// </summary>
        internal JsonNode State(User user, string name)
        {
            if (!user.state.TryGetValue(name, out var node))
            {
                node = Seed(name);
                user.state[name] = node;
            }
            return node;
        }

        /// <summary>The request's JSON body, as the client posts it.</summary>
        internal static async Task<JsonObject> Body(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            var body = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
            ctx.Items["body"] = body.DeepClone();
            return body;
        }

        /// <summary>A deep copy of a seed file, or of one of its members.</summary>
        internal JsonNode Seed(string name, string member = null)
        {
            var node = seed[name];
            return (member == null ? node : node[member]).DeepClone();
        }

        /// <summary>The user that the session cookie names, or null.</summary>
        internal User CurrentUser(HttpContext ctx)
        {
            var uuid = ctx.Request.Cookies["session"];
            return uuid != null && users.TryGetValue(uuid, out var user) ? user : null;
        }

        internal string AssetsVersion
        {
            get { return (string)seed["access_point"]["assets_version"]; }
        }

        /// <summary>A success reply; the body is encrypted with the key when the seed says so.</summary>
        internal string Ok(JsonNode body, string key = null)
        {
            var crypt = (bool)seed["server"]["crypt"];
            var json = body.ToJsonString();
            var head = new JsonObject { ["status"] = StatusSuccess, ["message"] = "", ["crypt"] = crypt };
            var bodyText = crypt ? "\"" + Encrypt(json, key ?? AssetsVersion) + "\"" : json;
            return "{\"head\":" + head.ToJsonString() + ",\"body\":" + bodyText + "}";
        }

        /// <summary>An error reply: AppLoader hands the message to the caller.</summary>
        internal static string Error(string message, int status = StatusError)
        {
            var head = new JsonObject { ["status"] = status, ["message"] = message, ["crypt"] = false };
            return "{\"head\":" + head.ToJsonString() + ",\"body\":{}}";
        }

        /// <summary>
        /// Deflate (zlib) then AES-128-CBC, base64: the scheme that the client's Decrypter reverses.
        /// Key and IV are cut from the hex SHA-256 of the pass as the client cuts them.
        /// </summary>
        public static string Encrypt(string json, string pass)
        {
            var hex = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(pass))).ToLowerInvariant();
            using var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(hex.Substring(3, 16));
            aes.IV = Encoding.UTF8.GetBytes(hex.Substring(hex.Length - 16, 16));
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                var bytes = Encoding.UTF8.GetBytes(json);
                z.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(aes.EncryptCbc(packed.ToArray(), aes.IV, PaddingMode.PKCS7));
        }

        /// <summary>
        /// The asset files (asset bundles, CRI data) under assets/, as a CDN would serve them, at the server's
        /// root: the access point's asset host, and where the development scenes look. Every image under
        /// game_images is one blank placeholder.
        /// </summary>
        private void MapAssets()
        {
            // AppLoader.GetTexture puts "/" between the asset host and an image path that starts with one:
            // repeated slashes count as one, as a CDN's web server merges them.
            app.Use((ctx, next) =>
            {
                ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value, "/{2,}", "/"));
                return next(ctx);
            });
            app.UseRouting();
            var root = Path.Combine(AppContext.BaseDirectory, "assets");
            app.MapGet("/asset_bundles/{**path}", (string path) =>
            {
                var file = Path.GetFullPath(Path.Combine(root, "asset_bundles", path));
                if (!file.StartsWith(root) || !File.Exists(file))
                {
                    return Results.NotFound();
                }
                return Results.Bytes(File.ReadAllBytes(file), "application/octet-stream");
            });
            app.MapGet("/game_images/{**path}", () => Results.Bytes(File.ReadAllBytes(Path.Combine(root, "blank.png")), "image/png"));
        }
    }

    public class User
    {
        public string uuid;
        public JsonObject player;
        public string transfer_code;
        public string transfer_password;
        public readonly Dictionary<string, JsonNode> state = new Dictionary<string, JsonNode>();
    }

    public class Request
    {
        public string method;
        public string path;
        public JsonObject body;
    }
}
