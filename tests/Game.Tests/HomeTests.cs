/*
 * Drives the game's client proxies and a few views against the shared server from GameFixture,
 * checking both the request each call sent, read back with server.LastRequest, and what reached
 * App.core.player or the returned value object. Each test first calls the fixture's SignIn, which
 * signs in again only when no player is loaded or the server has no user for the saved uuid. Tests
 * that change the server user's state or the player's values restore them in a finally block, even
 * when an assertion fails. View tests build their objects with GameFixture.Prefab, pump frames by
 * hand and destroy the objects at the end.
 */
using System;
using System.Linq;
using Core;
using Core.VO;
using Example;
using Jalriren.Cri;
using Proxies;
using Scenes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Home, login bonus, presents, achievements and settings.</summary>
    [Collection("game")]
    public class HomeTests
    {
        /// <summary>
        /// The one fixture shared by the whole "game" collection, so its server, users and App
        /// outlive each test and changes made here are seen by later tests unless undone.
        /// </summary>
        private readonly GameFixture game;

        /// <summary>
        /// xUnit passes in the collection's fixture instance; the class never creates or disposes
        /// it.
        /// </summary>
        public HomeTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheHomeInfoLoadsIntoThePlayer()
        {
            game.SignIn();
            // An empty stamina object means the two equality checks below can pass only if Home
            // copies the server's stamina into the player.
            App.core.player.stamina = new StaminaVO();
            HomeResVO vo = null;
            Exception error = null;

            // Home reports through two callbacks instead of a promise, so both are captured into
            // locals while Player.Run drives the coroutine until it ends.
            Assert.True(Player.Run(App.proxy.home.Home(v => vo = v, e => error = e)));

            Assert.Null(error);
            Assert.Equal("GET", game.server.LastRequest("/api/home.json").method);
            Assert.Equal("satsuki", vo.navi.code);
            Assert.False(vo.player.next_achievement.IsNull());
            Assert.Equal((int)game.User.player["stamina"]["stamina"], App.core.player.stamina.stamina);
            Assert.Equal((int)game.User.player["stamina"]["max_stamina"], App.core.player.stamina.max_stamina);
            Assert.Equal(vo.game_alert.timestamp, App.core.player.game_alert.timestamp);
        }

        [Fact]
        public void ALoginBonusIsReceivedOnce()
        {
            game.SignIn();
            // Clearing the user's stored login bonus state lets the bonus be received here
            // whatever earlier tests did; the finally block clears it again afterwards.
            game.User.state.Remove("login_bonuses");
            try
            {
                var vo = GameFixture.Await(App.proxy.loginBonusProxy.Receive());

                // LastRequest is looked up by the start of the path, so comparing the full path
                // checks that the proxy adds the ".json" suffix.
                Assert.Equal("/api/login_bonuses/receive.json", game.server.LastRequest("/api/login_bonuses/receive").path);
                var bonus = Assert.Single(vo.login_bonuses);
                Assert.Equal(1, bonus.code);
                Assert.Equal(2, bonus.day);
                Assert.Equal(RewardType.ChargePoint, bonus.rewards[1].content_type);
                Assert.Equal("satsuki", vo.reception.npc.code);

                // A second receive on the same state comes back empty, which is the "once" under
                // test, while the bonus list still holds the single bonus code 1.
                Assert.Empty(GameFixture.Await(App.proxy.loginBonusProxy.Receive()).login_bonuses);
                Assert.Equal(1, Assert.Single(GameFixture.Await(App.proxy.loginBonusProxy.LoginBonuses()).login_bonuses).code);
            }
            finally
            {
                game.User.state.Remove("login_bonuses");
            }
        }

        [Fact]
        public void OnePresentAndThenAllAreReceivedAndGoneFromTheNextList()
        {
            game.SignIn();
            game.User.state.Remove("presents");
            try
            {
                // RewardType.None is sent as present_type=0 in the query string.
                var list = GameFixture.Await(App.proxy.present.Get(RewardType.None));
                Assert.Equal("/api/presents/show_presents?present_type=0", game.server.LastRequest("/api/presents/show_presents").path);
                Assert.True(list.is_exist_presents);
                var weapon = list.presents.First(p => p.reward.content_type == RewardType.Weapon);

                var one = GameFixture.Await(App.proxy.present.Receive(weapon.id, RewardType.Weapon));

                // The weapon's id and its reward type travel in the POST body, not in the path.
                var sent = game.server.LastRequest("/api/presents/receive").body;
                Assert.Equal(weapon.id, (int)sent["present_id"]);
                Assert.Equal((int)RewardType.Weapon, (int)sent["present_type"]);
                Assert.Empty(one.presents);
                Assert.True(Assert.Single(one.received_presents).IsHistory);
                // Receiving one present leaves the count one lower, so the count after ReceiveAll
                // below must equal that remainder.
                Assert.Equal(list.num - 1, one.num);

                var all = GameFixture.Await(App.proxy.present.ReceiveAll(RewardType.None));

                Assert.Equal(0, (int)game.server.LastRequest("/api/presents/receive_all").body["present_type"]);
                Assert.Equal(list.num - 1, all.success_num);
                var next = GameFixture.Await(App.proxy.present.Get(RewardType.None));
                Assert.Empty(next.presents);
                Assert.False(next.is_exist_presents);
                // Both id lists are sorted before comparing, so the order in which presents are
                // listed is not part of the test.
                Assert.Equal(list.presents.Select(p => p.id).OrderBy(id => id), next.received_presents.Select(p => p.id).OrderBy(id => id));
            }
            finally
            {
                game.User.state.Remove("presents");
            }
        }

        [Fact]
        public void ReceivingAPresentThatDoesNotExistReachesTheCallerAsAnError()
        {
            game.SignIn();

            // Await rethrows the exception the promise was rejected with, so the server's error
            // message arrives as Exception.Message.
            var error = Assert.Throws<Exception>(() => GameFixture.Await(App.proxy.present.Receive(999999, RewardType.None)));

            Assert.Equal(999999, (int)game.server.LastRequest("/api/presents/receive").body["present_id"]);
            Assert.Equal("プレゼントが見つかりません。", error.Message);
        }

        [Fact]
        public void AnAchievementRewardIsReceived()
        {
            game.SignIn();
            game.User.state.Remove("achievements");
            try
            {
                var vo = GameFixture.Await(App.proxy.achievement.Get());
                // The first normal achievement whose status is Achieved, which is the one whose
                // reward can be received.
                var achieved = vo.normals.First(a => a.status == AchievementStatus.Achieved);

                var after = GameFixture.Await(App.proxy.achievement.Receive(achieved.id));

                // The achievement id is part of the path here rather than the body.
                Assert.Equal("/api/achievements/" + achieved.id + "/receive", game.server.LastRequest("/api/achievements/").path);
                Assert.Equal(AchievementStatus.Received, after.all.First(a => a.id == achieved.id).status);
                Assert.NotEqual(achieved.id, after.next_achievement.id);

                // Receiving all daily achievements sends the term type as an int and leaves no
                // daily one still Achieved.
                var daily = GameFixture.Await(App.proxy.achievement.ReceiveAll(TermType.Daily));

                Assert.Equal((int)TermType.Daily, (int)game.server.LastRequest("/api/achievements/receive_all").body["term_type"]);
                Assert.DoesNotContain(daily.dailies, a => a.status == AchievementStatus.Achieved);
                Assert.Equal(AchievementStatus.Received, GameFixture.Await(App.proxy.achievement.Get()).all.First(a => a.id == achieved.id).status);
            }
            finally
            {
                game.User.state.Remove("achievements");
            }
        }

        /// <summary>The global header's raid point view, its slots each with a fill "On" as the prefab holds them.</summary>
        [Fact]
        public void ARaidPointTheHeaderTimerAddsReachesThePlayer()
        {
            game.SignIn();
            // The player's raid point is kept so the finally block can put it back for later
            // tests.
            var saved = App.core.player.raid_point;
            // Prefab gives the view's list field ten children named "raidPoints0" to
            // "raidPoints9", each of which gets an "On" image below.
            var view = GameFixture.Prefab(typeof(HeaderRaidPointView)).GetComponent<HeaderRaidPointView>();
            for (var i = 0; i < 10; i++)
            {
                new GameObject("On").AddComponent<Image>().transform.SetParent(view.transform.Find("raidPoints" + i), false);
            }
            // Starting at 3, with 1 left to the next add and an interval of 1, the timer should
            // raise the count to 4 and then to 5.
            App.core.player.raid_point = new RaidPointVO { raid_point = 3, sec_to_raid_point_add = 1, raid_point_add_interval = 1 };
            try
            {
                view.Init();
                view.Show();

                Assert.True(Player.PumpUntil(() => App.core.player.raid_point.raid_point == 4, 3));
                // The slots left empty are still found on the next tick.
                Assert.True(Player.PumpUntil(() => App.core.player.raid_point.raid_point == 5, 3));
            }
            finally
            {
                // The view is hidden before the raid point is restored.
                view.Hide();
                App.core.player.raid_point = saved;
                UnityEngine.Object.Destroy(view.gameObject);
            }
        }

        /// <summary>A reward cell's long tap on a weapon, released before the weapon's detail arrives.</summary>
        [Fact]
        public void AWeaponRewardReleasedWhileItsDetailLoadsOpensNoPopup()
        {
            game.SignIn();
            var controller = GameFixture.Prefab(typeof(DescriptionController)).GetComponent<DescriptionController>();
            // One frame passes before Show, so the controller has had a frame since it woke.
            StandInHost.PumpFrame();

            // Show starts loading detail for weapon 201 and Hide comes at once; awaiting the same
            // detail and pumping a frame lets that load finish and its handling run.
            controller.Show(new RewardVO { content_type = RewardType.Weapon, code = 201 }, Vector2.zero, new SceneAssets());
            controller.Hide();
            GameFixture.Await(App.proxy.masterProxy.WeaponDetail(201));
            StandInHost.PumpFrame();

            // Both children exist because Prefab named them after the controller's fields, and
            // neither may have been opened by the late detail.
            Assert.False(controller.transform.Find("_weaponDescriptionWindow").gameObject.activeSelf);
            Assert.False(controller.transform.Find("_modal").gameObject.activeSelf);
            UnityEngine.Object.Destroy(controller.gameObject);
        }

        [Fact]
        public void SavedVolumeAndBattleSettingsComeBackInTheNextInitAndReachCri()
        {
            game.SignIn();
            // A deep copy, so the finally block can restore the server's settings exactly.
            var saved = game.User.player["player_setting"].DeepClone();
            try
            {
                // The arguments are master, bgm, se and voice, as the asserted bgm value of 0.4
                // and the voice value of 0.2 below show.
                GameFixture.Await(App.proxy.player.UpdateSoundVolume(0.5f, 0.4f, 0.6f, 0.2f));
                var volume = game.server.LastRequest("/api/player_settings/update_for_volume.json").body;
                Assert.Equal(0.4f, (float)volume["bgm"]);
                GameFixture.Await(App.proxy.player.UpdatePlayerSettingForBattle(true, PlayerProxy.BattleSpeedType.Fastest, false));
                var battle = game.server.LastRequest("/api/player_settings/update_for_battle.json").body;
                Assert.Equal((int)PlayerProxy.BattleSpeedType.Fastest, (int)battle["speed_type"]);
                // Resetting every volume to 1 means the checks below can pass only if Init applies
                // the saved settings again.
                CriUtil.SetVolume(1f, 1f, 1f, 1f);

                Assert.Null(GameFixture.Run(App.proxy.player.Init));

                var setting = App.core.player.player_setting;
                Assert.Equal(0.5f, setting.sound_master_volume);
                Assert.Equal(0.2f, setting.sound_voice_volume);
                Assert.True(setting.battle_auto_flg);
                Assert.Equal(PlayerProxy.BattleSpeedType.Fastest, setting.battle_speed_type);
                Assert.False(setting.battle_long_tap_detail);
                // A category volume is the master times that category's own volume, here 0.5 × 0.4
                // = 0.2, compared to four decimal places.
                Assert.Equal(0.5f * 0.4f, CriAtom.GetCategoryVolume(CriConsts.CategoryBgm), 4);
                Assert.Equal(0.5f * 0.6f, CriAtom.GetCategoryVolume(CriConsts.CategorySe), 4);
                Assert.Equal(0.5f * 0.2f, CriAtom.GetCategoryVolume(CriConsts.CategoryVoice), 4);
            }
            finally
            {
                game.User.player["player_setting"] = saved;
                // After the settings are restored, Init runs again so App.core.player matches the
                // server for later tests.
                Assert.Null(GameFixture.Run(App.proxy.player.Init));
            }
        }

        /// <summary>A tap on the backdrop closes the menu; opened again at once, it keeps its buttons shown.</summary>
        [Fact]
        public void TheMenuOpenedAgainRightAfterItClosesKeepsItsButtons()
        {
            game.SignIn();
            App.core.player.story = new StoryVO(); // the story progress, which the seed player has not begun
            // The Animator is added to the same object, next to the menu layer.
            var go = GameFixture.Prefab(typeof(GlobalMenuLayer), typeof(Animator));
            go.GetComponent<GlobalMenuLayer>().Init();
            var toggle = go.FindDeep<Toggle>("menuButton");
            try
            {
                // Opening, tapping the modal backdrop to close and opening again before the close
                // has had a frame is the case under test; three frames then let it settle.
                toggle.isOn = true;
                StandInHost.PumpFrame();
                go.FindDeep<Button>("modal").onClick.Invoke();
                toggle.isOn = true;
                for (var i = 0; i < 3; i++)
                {
                    StandInHost.PumpFrame();
                }

                Assert.True(go.FindDeep("buttons").activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
            }
        }
    }
}
