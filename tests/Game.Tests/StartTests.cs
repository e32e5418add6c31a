using System.IO;
using Core;
using Core.VO;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 1: start and sign-in.</summary>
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
            Uuid.Instance.Reset();
            var users = game.server.users.Count;

            Assert.Null(GameFixture.Run(Player.SignIn));

            var uuid = Uuid.Instance.uuid;
            Assert.Equal(users + 1, game.server.users.Count);
            Assert.True(game.server.users.ContainsKey(uuid));
            Assert.Contains(typeof(Uuid).FullName, File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
            Assert.Equal((int)game.server.users[uuid].player["id"], App.core.player.id);
            Assert.Equal(PlayerVO.REGISTER_STATUS.NONE, App.core.player.register_status);

            Assert.Null(GameFixture.Run(Player.SignIn));
            Assert.Equal(users + 1, game.server.users.Count);
            Assert.Equal(uuid, Uuid.Instance.uuid);
        }

        [Fact]
        public void AnExpiredClientVersionIsRefused()
        {
            var ap = game.server.seed["access_point"];
            var min = (string)ap["min_version"];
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
            Assert.Null(GameFixture.Run(p => App.Instance.SetHost(p)));
            Assert.Equal(AccessPointVO.ApStatus.Normal, ServerConfig.Instance.apStatus);
            Assert.Equal(game.server.Url, ServerConfig.Instance.apiHost);
        }

        [Fact]
        public void AnUnknownUuidReachesTheCallerAsGoToTitle()
        {
            Assert.Null(GameFixture.Run(p => App.Instance.SetHost(p)));

            var error = GameFixture.Run(p => App.proxy.user.Login("no-such-uuid", p));

            Assert.IsType<GoToTitleException>(error);
        }

        [Fact]
        public void AnEncryptedReplyIsRead()
        {
            Assert.True((bool)game.server.seed["server"]["crypt"]);
            var json = "{\"uuid\":\"あいう-123\"}";
            var body = GameServer.Server.Encrypt(json, "20261201");

            Assert.Equal("あいう-123", Decrypter.Decrypt(body, "20261201").From<UserCreateResVO>().uuid);
        }
    }
}
