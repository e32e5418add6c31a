/*
 * Boots the App with an access point URL from the command line, runs the sign-in coroutine while
 * pumping frames, and reports how it ended. A timeout, an access point status other than Normal,
 * and a rejected promise each return exit code 1, and they are checked in that order. On success
 * the player is printed as JSON, followed by the scene it would go to next.
 */
using System;
using Core;
using Core.VO;
using Shared;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game against the server stand-in: dotnet run --project example -- ACCESS_POINT_URL
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without an argument, the built-in default access point URL is used.
            var apUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/access_point.json";
            Player.Boot(apUrl);
            var promise = new SPromise();
            Exception error = null;
            // The handler only records the exception; the checks below read it after the run has
            // ended.
            promise.Catch(e => error = e);
            if (!Player.Run(Player.SignIn(promise)))
            {
                Console.WriteLine("sign-in timed out");
                return 1;
            }
            // Checked before error because SignIn stops without rejecting when the status is not
            // Normal, and in that case error stays null.
            if (ServerConfig.Instance.apStatus != AccessPointVO.ApStatus.Normal)
            {
                Console.WriteLine("access point: " + ServerConfig.Instance.apStatus + " " + ServerConfig.Instance.apMessage);
                return 1;
            }
            if (error != null)
            {
                Console.WriteLine("sign-in failed: " + error.Message);
                return 1;
            }
            var player = App.core.player;
            Console.WriteLine("player: " + JsonUtility.ToJson(player));
            Console.WriteLine("next scene: " + NextScene(player));
            return 0;
        }

        /// <summary>The scene that TitleScene.GoNextScene loads for this player.</summary>
        private static string NextScene(PlayerVO player)
        {
            // An unfinished tutorial sends the player to Tutorial, except in BATTLE status, which
            // falls through to the switch and goes to Battle.
            if (!player.IsTutorialFinished && player.status != PlayerVO.STATUS.BATTLE)
            {
                return SceneName.Tutorial;
            }
            switch (player.status)
            {
                case PlayerVO.STATUS.NORMAL:
                    return SceneName.Home;
                case PlayerVO.STATUS.BATTLE:
                    return SceneName.Battle;
                case PlayerVO.STATUS.DUNGEON_ENTRY:
                    return SceneName.DungeonEntry;
                case PlayerVO.STATUS.BATTLE_RESULT:
                    return SceneName.BattleResult;
                default:
                    return "none (unknown status " + player.status + ")";
            }
        }
    }
}
