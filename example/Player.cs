using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using Core;
using Jalriren.Cri;
using Proxies;
using Shared;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does the Unity player's part and no more: builds the App object with the components that
    /// App's code gets from it, as the startup scene holds them, sets the serialized access point,
    /// and pumps frames. The scenes and prefabs are not in the source, so no screen opens.
    /// </summary>
    public static class Player
    {
        public static App Boot(string apUrl)
        {
            var go = new GameObject("App");
            // As a scene loads: the components and their serialized fields are set, then Awake runs.
            go.SetActive(false);
            go.AddComponent<Camera>();
            go.AddComponent<AppCore>();
            var proxy = go.AddComponent<AppProxy>();
            go.AddComponent<AppLayer>();
            go.AddComponent<AppLoader>();
            go.AddComponent<VersionChecker>();
            go.AddComponent<CriJalrirenManager>();
            proxy.faye = go.AddComponent<FayeProxy>();
            var app = go.AddComponent<App>();
            typeof(App).GetField("ApUrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(app, apUrl);
            go.SetActive(true);
            return app;
        }

        /// <summary>Pumps frames until the condition holds; false when the time runs out first.</summary>
        public static bool PumpUntil(Func<bool> condition, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                StandInHost.PumpFrame();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>Runs a coroutine on App, as the game's scripts do, and pumps frames until it ends.</summary>
        public static bool Run(IEnumerator routine, double seconds = 20)
        {
            var done = false;
            App.Instance.StartCoroutine(Wrap(routine, () => done = true));
            return PumpUntil(() => done, seconds);
        }

        private static IEnumerator Wrap(IEnumerator routine, Action onEnd)
        {
            yield return routine;
            onEnd();
        }

        /// <summary>
        /// The sign-in that TitleScene runs: the access point, the asset bundle manifest and the
        /// sound data, the user (made on the first start, its uuid saved), the login and the player.
        /// </summary>
        public static IEnumerator SignIn(SPromise promise)
        {
            yield return App.Instance.SetHost(promise);
            if (promise.isRejected || ServerConfig.Instance.apStatus != Core.VO.AccessPointVO.ApStatus.Normal)
            {
                yield break;
            }
            yield return App.Instance.InitAssetBundle();
            yield return App.Instance.CreateUser(promise);
            yield return App.Instance.LoginUser(promise);
            if (promise.isRejected)
            {
                yield break;
            }
            yield return App.proxy.player.Init(promise);
        }
    }
}
