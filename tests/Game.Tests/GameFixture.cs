using System;
using System.Collections;
using System.IO;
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
