using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using Example;
using Jalriren;
using Jalriren.Cri;
using Scenes.Development;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sound over the CRI stand-in, and the development login scene.</summary>
    [Collection("game")]
    public class SoundTests
    {
        private readonly GameFixture game;

        public SoundTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void ASceneWithABgmConfigPlaysItsCueSheetAndOneWithoutStopsTheMusic()
        {
            game.SignIn();
            Assert.Equal("home01", App.cri.FindBgmConfig("Home").cuesheet);
            Assert.Null(App.cri.FindBgmConfig("Gacha"));

            // As BaseScene.LoadScene does for the scene it opens: the cue sheet is fetched from the asset host, added and played.
            App.cri.bgm.PlaySceneBgm("Home");
            Assert.True(Player.PumpUntil(() => App.cri.bgm.IsPlaying));
            var cue = App.cri.GetCriManifest().cue_sheets.Single(c => c.name == "home01");
            Assert.True(App.cri.IsCueInstalled(cue));
            Assert.Equal(cue.acb_md5, HashUtil.ReadMd5(CriJalrirenLoader.Instance.pathInfo.LocalCriPath, cue.acb));
            Assert.NotNull(CriAtom.GetCueSheet("home01"));
            var source = App.cri.GetComponents<CriAtomSource>().Single(s => s.status == CriAtomSource.Status.Playing);
            Assert.Equal("home01", source.cueSheet);

            App.cri.bgm.PlaySceneBgm("Gacha");
            Assert.False(App.cri.bgm.IsPlaying);
            Assert.Equal(CriAtomSource.Status.Stop, source.status);
        }

        [Fact]
        public void AFileWhoseMd5DoesNotMatchTheManifestIsDeletedAndFetchedAgain()
        {
            game.SignIn();
            var cue = App.cri.GetCriManifest().cue_sheets.Single(c => c.name == "se_system");
            var loader = CriJalrirenLoader.Instance;
            Assert.True(Player.Run(Install(cue)));
            loader.ValidateCriFile(cue.acb, cue.acb_md5);
            Assert.True(App.cri.IsCueInstalled(cue));

            // A local copy that differs from the one the manifest names, with its md5 as the loader writes it after a download.
            File.WriteAllText(loader.pathInfo.LocalCriFilePath(cue.acb), "an older bank");
            HashUtil.WriteMd5File(loader.pathInfo.LocalCriPath, cue.acb);
            loader.ValidateCriFile(cue.acb, cue.acb_md5);
            Assert.False(App.cri.IsCueInstalled(cue));
            Assert.Null(HashUtil.ReadMd5(loader.pathInfo.LocalCriPath, cue.acb));

            Assert.True(Player.Run(Install(cue)));
            Assert.True(App.cri.IsCueInstalled(cue));
            Assert.Equal(cue.acb_md5, HashUtil.ReadMd5(loader.pathInfo.LocalCriPath, cue.acb));
        }

        [Fact]
        public void TheVolumesFromSignInReachCri()
        {
            var setting = game.server.seed["player"]["player_setting"];
            var saved = setting.DeepClone();
            try
            {
                setting["sound_master_volume"] = 0.5;
                setting["sound_bgm_volume"] = 0.5;
                setting["sound_se_volume"] = 0.25;
                setting["sound_voice_volume"] = 0.75;
                CriUtil.SetVolume(1f, 1f, 1f, 1f);
                Uuid.Instance.Reset();

                game.SignIn();

                Assert.NotNull(game.server.LastRequest("/api/players/init.json"));
                Assert.Equal(0.25f, CriAtom.GetCategoryVolume(CriConsts.CategoryBgm));
                Assert.Equal(0.125f, CriAtom.GetCategoryVolume(CriConsts.CategorySe));
                Assert.Equal(0.375f, CriAtom.GetCategoryVolume(CriConsts.CategoryVoice));
            }
            finally
            {
                game.server.seed["player"]["player_setting"] = saved;
                game.User.player["player_setting"] = saved.DeepClone();
                Assert.Null(GameFixture.Run(App.proxy.player.Init));
            }
        }

        [Fact]
        public void DevLoginScenesDummyLoginSignsInAsThePlayerOfTheUserId()
        {
            game.SignIn();
            var userId = App.core.player.id;
            Uuid.Instance.Reset();
            game.SignIn();
            Assert.NotEqual(userId, App.core.player.id);

            var go = new GameObject("DevLogin");
            try
            {
                // The scene's sign-in as its login button starts it, with the server typed in and the user picked;
                // it runs up to DownloadScene.Load, whose loading modal is in the App prefab that is not here.
                var scene = go.AddComponent<DevLoginScene>();
                var login = (IEnumerator)typeof(DevLoginScene).GetMethod("DummyLogin", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(scene, new object[] { game.server.Url, userId });
                Assert.True(Player.Run(Wait(scene.StartCoroutine(login))));

                Assert.Equal("/api/development/dummy_login?user_id=" + userId, game.server.LastRequest("/api/development/dummy_login").path);
                Assert.Equal(game.server.Url, ServerConfig.Instance.apiHost);
                Assert.Equal(userId, App.core.player.id);
            }
            finally
            {
                Object.Destroy(go);
                Assert.Null(GameFixture.Run(p => App.Instance.LoginUser(p)));
                Assert.Null(GameFixture.Run(App.proxy.player.Init));
            }
        }

        [Fact]
        public void DevLoginScenesSoundTestSetsTheSoundUpFromTheServerTypedIn()
        {
            game.SignIn();
            // As on a development build, whose first scene is the dev login: the sound is not set up yet.
            Assert.True(Player.Run(App.cri.WaitForIdle()));
            var bgm = App.cri.bgm;
            var atom = App.cri.GetComponent<CriAtom>();
            App.cri.UnInitialize();
            Object.Destroy(bgm);
            Object.Destroy(atom);

            var go = new GameObject("DevLogin");
            try
            {
                // The sound test button's coroutine; the SoundTest scene that it then loads is not in the source.
                var scene = go.AddComponent<DevLoginScene>();
                var load = (IEnumerator)typeof(DevLoginScene).GetMethod("LoadSoundTestScene", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(scene, new object[] { game.server.Url });
                Assert.True(Player.Run(Wait(scene.StartCoroutine(load))));
            }
            finally
            {
                Object.Destroy(go);
            }

            Assert.True(CriJalrirenManager.IsInitialized);
            Assert.Equal(game.server.Url + "/asset_bundles/cridata/smartphone/manifest.json", CriJalrirenLoader.Instance.pathInfo.RemoteCriPath("manifest.json"));
            // The cue sheets that the sound test lists.
            Assert.Contains(App.cri.GetCriManifest().cue_sheets, c => c.name == "home01");
        }

        // As CriHandlerBase installs a cue sheet that is not on the device.
        private static IEnumerator Install(CriManifestCueSheet cue)
        {
            yield return App.cri.WaitForIdle();
            App.cri.RegisterCueToLoader(cue);
            yield return App.cri.StartLoader();
        }

        private static IEnumerator Wait(Coroutine routine)
        {
            yield return routine;
        }

        [Fact]
        public void ASecondLoaderOrManagerThatIsRefusedLeavesTheFirstInPlace()
        {
            game.SignIn();
            var first = CriJalrirenLoader.Instance;

            new CriJalrirenLoader().Dispose();

            Assert.Same(first, CriJalrirenLoader.Instance);

            Assert.True(Player.Run(App.cri.WaitForIdle()));
            var second = new GameObject("SecondCri");
            second.AddComponent<CriJalrirenManager>();
            Object.Destroy(second);
            Assert.True(Player.PumpUntil(() => second == null));

            Assert.True(CriJalrirenManager.IsInitialized);
        }
    }
}
