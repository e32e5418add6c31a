/*
 * Exercises the client's start-up path against the fixture's server. It covers uuid creation and
 * login, the access-point check that sets ServerConfig's status and hosts, hosts read from a WebGL
 * page URL, and encrypted replies. It also covers account transfer, the tutorial, asset bundle
 * reference counts and the bundle and CRI data download. Several tests change shared state (the
 * seed's access point, App's ApUrl field, the page URL, the current player) and put it back in
 * finally, mostly by rerunning SetHost so that ServerConfig holds the server's normal values
 * again. GameFixture.Run returns the exception that a callback-style call reported, or null; Await
 * throws it instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AssetBundles;
using Core;
using Core.VO;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Start and sign-in, account transfer, tutorial, asset download.</summary>
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void FirstSignInCreatesAndSavesTheUuidAndTheNextLogsInWithIt()
        {
            // Clearing the saved uuid makes SignIn take the first-start path, so the server
            // creates a user and the count rises by exactly one.
            Uuid.Instance.Reset();
            var users = game.server.users.Count;

            Assert.Null(GameFixture.Run(Player.SignIn));

            var uuid = Uuid.Instance.uuid;
            Assert.Equal(users + 1, game.server.users.Count);
            Assert.True(game.server.users.ContainsKey(uuid));
            // The uuid is stored in PlayerPrefs.json under persistentDataPath; the check finds it
            // by the Uuid type's full name in the file text.
            Assert.Contains(typeof(Uuid).FullName, File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
            Assert.Equal((int)game.server.users[uuid].player["id"], App.core.player.id);
            Assert.Equal(PlayerVO.REGISTER_STATUS.NONE, App.core.player.register_status);

            // The second SignIn reuses the saved uuid and logs in: the user count stays at users +
            // 1 and the uuid is unchanged.
            Assert.Null(GameFixture.Run(Player.SignIn));
            Assert.Equal(users + 1, game.server.users.Count);
            Assert.Equal(uuid, Uuid.Instance.uuid);
        }

        [Fact]
        public void AnExpiredClientVersionIsRefused()
        {
            // ap is the live node in the server seed, so writing min_version changes what the
            // server answers from the next request on.
            var ap = game.server.seed["access_point"];
            var min = (string)ap["min_version"];
            // The server treats a minimum of 99.0.0 as above the client's version. SetHost then
            // sets the status to Expired, yet Run still returns null.
            ap["min_version"] = "99.0.0";
            try
            {
                Assert.Null(GameFixture.Run(p => App.Instance.SetHost(p)));
                Assert.Equal(AccessPointVO.ApStatus.Expired, ServerConfig.Instance.apStatus);
                Assert.Equal((string)ap["expired_message"], ServerConfig.Instance.apMessage);
            }
            finally
            {
                ap["min_version"] = min;
            }
            // With min_version restored, SetHost gives Normal again and points apiHost at the
            // fixture's server, undoing the Expired state for later tests.
            Assert.Null(GameFixture.Run(p => App.Instance.SetHost(p)));
            Assert.Equal(AccessPointVO.ApStatus.Normal, ServerConfig.Instance.apStatus);
            Assert.Equal(game.server.Url, ServerConfig.Instance.apiHost);
        }

        [Fact]
        public void AFailedAccessPointAfterAGoodOneLeavesError()
        {
            Assert.Null(GameFixture.Run(p => App.Instance.SetHost(p)));
            Assert.Equal(AccessPointVO.ApStatus.Normal, ServerConfig.Instance.apStatus);
            // A loopback port that nothing listens on: the server is unreachable.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 asks the OS for a free port. Reading that port and then stopping the listener
            // leaves a port number known to be free.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // ApUrl is set through reflection with SetField, which points App at the unreachable
            // access-point URL.
            GameFixture.SetField(typeof(App), App.Instance, "ApUrl", "http://127.0.0.1:" + port + "/access_point.json");
            try
            {
                // Run returns the connection failure, and the status becomes Error even though the
                // SetHost before it had succeeded.
                Assert.NotNull(GameFixture.Run(p => App.Instance.SetHost(p)));
                Assert.Equal(AccessPointVO.ApStatus.Error, ServerConfig.Instance.apStatus);
            }
            finally
            {
                // Restores the fixture's access-point URL and reruns SetHost, so the status is
                // Normal again for the next test.
                GameFixture.SetField(typeof(App), App.Instance, "ApUrl", game.server.AccessPointUrl);
                Assert.Null(GameFixture.Run(p => App.Instance.SetHost(p)));
            }
        }

        [Fact]
        public void OnWebGLTheHostsComeFromThePageURL()
        {
            var config = ServerConfig.Instance;
            StandInHost.AbsoluteURL = "https://game.example/index.html?api_host=https%3A%2F%2Fapi.example%2F&site_host=https://site.example&asset_host=https://assets.example/&assets_version=20261205&environment=1";
            try
            {
                // GetParam runs on a WebGLParams component of a new GameObject; it reads the page
                // URL set above and writes into ServerConfig.Instance.
                new GameObject("WebGLParams").AddComponent<WebGLParams>().GetParam();

                Assert.Equal("https://api.example", config.apiHost);
                Assert.Equal("https://site.example", config.siteHost);
                Assert.Equal("https://assets.example/asset_bundles/", config.assetBundleHost);
                Assert.Equal("20261205", config.assetsVersion);
                Assert.Equal(Core.Environment.Qa, config.environment);
            }
            finally
            {
                // Clearing the page URL and rerunning SetHost takes the hosts from the access
                // point again.
                StandInHost.AbsoluteURL = "";
                Assert.Null(GameFixture.Run(p => App.Instance.SetHost(p)));
            }
        }

        [Fact]
        public void AnUnknownUuidReachesTheCallerAsGoToTitle()
        {
            Assert.Null(GameFixture.Run(p => App.Instance.SetHost(p)));

            // Login with a uuid that the server never issued; the failure reaches the caller typed
            // as GoToTitleException, not as a general error.
            var error = GameFixture.Run(p => App.proxy.user.Login("no-such-uuid", p));

            Assert.IsType<GoToTitleException>(error);
        }

        [Fact]
        public void AnEncryptedReplyIsRead()
        {
            // The seed must have crypt turned on for the server to encrypt its replies.
            Assert.True((bool)game.server.seed["server"]["crypt"]);
            var json = "{\"uuid\":\"あいう-123\"}";
            // The second argument must be the same in Encrypt and Decrypt. The non-ASCII uuid
            // checks that multibyte text survives the round trip.
            var body = GameServer.Server.Encrypt(json, "20261201");

            Assert.Equal("あいう-123", Decrypter.Decrypt(body, "20261201").From<UserCreateResVO>().uuid);
        }

        [Fact]
        public void AnAccountMovesToAnotherDeviceWithItsTransferCode()
        {
            game.SignIn();
            var playerId = App.core.player.id;
            var oldUuid = Uuid.Instance.uuid;
            // A password and confirmation that differ ("abcd" against "abce") are refused with an
            // exception.
            Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.user.CreateTransferCode("abcd", "abce")));
            var code = GameFixture.Await(App.proxy.user.CreateTransferCode("abcd", "abcd")).transfer_code;
            Assert.Equal("abcd", (string)game.server.LastRequest("/api/users/publish_transfer_code").body["password_confirm"]);

            // Resetting the uuid and signing in again acts as a new device: a new uuid and a new
            // player id.
            Uuid.Instance.Reset();
            game.SignIn();
            Assert.NotEqual(playerId, App.core.player.id);
            Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.user.Transfer(code, "wrong", false)));
            // The wrong password is refused above; the right one answers with the original player
            // id as new_player_id.
            Assert.Equal(playerId, GameFixture.Await(App.proxy.user.Transfer(code, "abcd", false)).new_player_id);
            Assert.Equal(code, (string)game.server.LastRequest("/api/users/transfer_player").body["transfer_code"]);

            // Init after the transfer loads the moved player, and the old uuid no longer logs in.
            Assert.Null(GameFixture.Run(p => App.proxy.player.Init(p)));
            Assert.Equal(playerId, App.core.player.id);
            Assert.IsType<GoToTitleException>(GameFixture.Run(p => App.proxy.user.Login(oldUuid, p)));
        }

        [Fact]
        public void TheTutorialRegistersTheNameAndTitleThenStepsToTheEnd()
        {
            // Both resets make SignIn start from a player not yet registered and terms not yet
            // agreed.
            Uuid.Instance.Reset();
            AgreeToTerms.Instance.Reset();
            game.SignIn();
            var titles = GameFixture.Await(App.proxy.player.InitialTitles()).titles;
            Assert.Equal(new[] { 1, 2, 3 }, titles.Select(t => t.code));

            Exception error = null;
            // Title code 99 is not among the initial titles. Player.Run returns true for both
            // calls, so the failure shows only through the error callback.
            Assert.True(Player.Run(App.proxy.player.Create("ゆうしゃ", 99, () => { }, e => error = e)));
            Assert.NotNull(error);
            Assert.True(Player.Run(App.proxy.player.Create("ゆうしゃ", 2, () => { }, e => error = e)));
            Assert.Equal("ゆうしゃ", App.core.player.name);
            Assert.Equal(2, App.core.player.title.code);
            Assert.Equal(PlayerVO.REGISTER_STATUS.FINISH, App.core.player.register_status);

            var step = GameFixture.Await(App.proxy.player.CurrentTutorial());
            Assert.Equal(1, step.code);
            // Each pass holds the current step, checks that the tutorial is not finished and asks
            // for the next step; the code sent must equal the step just held. A step code of 0
            // ends the loop, and with it held IsTutorialFinished is true.
            while (step.code != 0)
            {
                App.core.player.tutorial = step;
                Assert.False(App.core.player.IsTutorialFinished);
                step = GameFixture.Await(App.proxy.player.GoNextTutorial(step.code));
                Assert.Equal(App.core.player.tutorial.code, (int)game.server.LastRequest("/api/players/go_next_tutorial").body["tutorial_code"]);
            }
            App.core.player.tutorial = step;
            Assert.True(App.core.player.IsTutorialFinished);

            Assert.Null(GameFixture.Run(p => App.Instance.LoginUser(p)));
            Assert.True(AgreeToTerms.Instance.agreeToTerms);
            // Read again from PlayerPrefs, as at the next start.
            typeof(SavableSingleton<AgreeToTerms>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.True(AgreeToTerms.Instance.agreeToTerms);
        }

        [Fact]
        public void ABundleLoadedTwiceInOneFrameStaysLoadedForItsOtherUser()
        {
            game.SignIn();
            // Releasing everything first makes the two loads below the bundle's only references.
            AssetBundleManager.ReleaseAll();
            string error = null;

            AssetBundleManager.LoadAssetAsync(Paths.downloader, "downloader", typeof(GameObject));
            // Both loads are issued in the same frame, before any pumping, so the bundle is
            // requested twice while still loading.
            AssetBundleManager.LoadAssetAsync(Paths.downloader, "downloader", typeof(GameObject));
            Assert.True(Player.PumpUntil(() => AssetBundleManager.GetLoadedAssetBundle(Paths.downloader, out error) != null || error != null));
            Assert.Null(error);

            // The first unload leaves the bundle loaded for its other user; only the second
            // removes it.
            AssetBundleManager.UnloadAssetBundle(Paths.downloader);
            Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle(Paths.downloader, out error));
            AssetBundleManager.UnloadAssetBundle(Paths.downloader);
            Assert.Null(AssetBundleManager.GetLoadedAssetBundle(Paths.downloader, out error));
        }

        [Fact]
        public void TheAssetDataIsInstalledAndADownloadIsNeededOnlyForANewAssetsVersion()
        {
            game.SignIn();
            Assert.NotNull(AssetBundleManager.AssetBundleManifestObject);
            // Sign-in installs the CRI data under persistentDataPath/cridata/smartphone.
            var cri = Path.Combine(Application.persistentDataPath, "cridata", "smartphone");
            Assert.True(File.Exists(Path.Combine(cri, "manifest.json")));
            Assert.True(File.Exists(Path.Combine(cri, "jalriren.acf")));

            var player = App.core.player;
            try
            {
                // A bare PlayerVO with FINISH status stands as the current player; the real one is
                // kept in player and put back in finally.
                App.core.player = new PlayerVO { register_status = PlayerVO.REGISTER_STATUS.FINISH };
                AssetsVersion.Instance.Reset();
                // Trace: with no saved version, "20261201" needs a download. Once it is saved it
                // does not, while "20261202" does. After the status falls to NONE, even a new
                // version needs no download.
                Assert.True(App.Instance.NeedToDownload("20261201"));
                App.Instance.SaveAssetsVersion("20261201");
                Assert.False(App.Instance.NeedToDownload("20261201"));
                Assert.True(App.Instance.NeedToDownload("20261202"));
                App.core.player.register_status = PlayerVO.REGISTER_STATUS.NONE;
                Assert.False(App.Instance.NeedToDownload("20261202"));
            }
            finally
            {
                App.core.player = player;
            }
        }

        [Fact]
        public void DownloadSceneListsTheManifestsBundlesAndFetchesThemIntoTheCache()
        {
            game.SignIn();
            var scene = GameFixture.Prefab(typeof(Scenes.DownloadScene)).GetComponent<Scenes.DownloadScene>();
            try
            {
                // As DownloadScene.Load runs it up to the confirm dialog (in the App prefab, not here): the waiting
                // pictures and size.csv, the list that Init builds, then the bundle downloads of StartDownloads.
                var loaded = false;
                // LoadAssets does the loading that DownloadScene.Load does before the confirm
                // dialog; the pump runs until its callback sets loaded.
                scene.LoadAssets(() => loaded = true);
                Assert.True(Player.PumpUntil(() => loaded));
                var downloads = scene.GetAssetBundleDownloads();
                Assert.Contains(downloads, n => n.StartsWith(Paths.battle_bg));
                Assert.Contains(downloads, n => n.StartsWith(Paths.story_char_cut_in));
                Assert.Contains(Paths.story_title, downloads);

                // StartDownloads fetches those that the cache doesn't hold with the manifest's hash; then it holds them all.
                var cache = AssetBundleManager.installTargetPath + "/assetbundles";
                // A bundle counts as cached only if its file exists and its recorded hash equals
                // the manifest's hash for that name.
                Func<string, bool> cached = n => File.Exists(Path.Combine(cache, n)) && Jalriren.HashUtil.ReadHash128(cache, n) == AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(n).ToString();
                var fetch = typeof(Scenes.DownloadScene).GetMethod("StartAssetBundleDownloads", BindingFlags.Instance | BindingFlags.NonPublic);
                // The private StartAssetBundleDownloads coroutine is reached through reflection
                // and given only the uncached names; afterwards every listed bundle must pass
                // cached.
                Assert.True(Player.Run((System.Collections.IEnumerator)fetch.Invoke(scene, new object[] { downloads.Where(n => !cached(n)).ToList() })));
                Assert.All(downloads, n => Assert.True(cached(n), n));
                // One fetched again is recorded with its hash alone, so it still counts as cached.
                Assert.True(Player.Run((System.Collections.IEnumerator)fetch.Invoke(scene, new object[] { downloads.Take(1).ToList() })));
                Assert.True(cached(downloads[0]));
                // One that the server doesn't hold is not recorded, so the next start asks for it again.
                Assert.True(Player.Run((System.Collections.IEnumerator)fetch.Invoke(scene, new object[] { new System.Collections.Generic.List<string> { "no_such_bundle" } })));
                Assert.Null(Jalriren.HashUtil.ReadHash128(cache, "no_such_bundle"));
            }
            finally
            {
                // Destroys the scene object made from the prefab, even when an assertion fails.
                UnityEngine.Object.Destroy(scene.gameObject);
            }
        }

        [Fact]
        public void AnHttpErrorStatusReachesTheCallerAsAnError()
        {
            game.SignIn();

            // The unknown path makes the server answer with status 404, and the status code
            // appears in the exception message.
            var error = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.loader.GetJsonPromise<BaseVO>("/api/no_such_path")));

            Assert.Contains("404", error.Message);
        }
    }
}
