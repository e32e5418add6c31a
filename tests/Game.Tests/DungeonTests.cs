/*
 * Tests for maps, dungeon lists, supports, tips, solo battle and story starts, and multi-play
 * rooms, run against GameFixture's server. Proxy tests check both the reply and the request the
 * server recorded. Room tests create a second player with game.NewPlayer, act for them through
 * game.PostAs, and watch the first player's Faye subscription through a Notifier. The Leave helper
 * then takes both players out of the room, ends the subscription and drops the second player from
 * the server. UI tests build prefabs, set private fields the way the scene's Init would, and
 * destroy them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Core;
using Core.Faye.Message;
using Core.VO;
using Example;
using Faye;
using GameServer;
using LitJson;
using Scenes;
using Scenes.Dungeon;
using Scenes.DungeonEntry;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Dungeons, and multi-play rooms over Faye.</summary>
    [Collection("game")]
    public class DungeonTests
    {
        /// <summary>
        /// The shared collection fixture, supplied through the constructor.
        /// </summary>
        private readonly GameFixture game;

        public DungeonTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void MapsRegionsDungeonsSupportsAndTipsLoad()
        {
            game.SignIn();

            var mapRegions = GameFixture.Await(App.proxy.map.Regions());
            // The map list is fetched with GET.
            Assert.Equal("GET", game.server.LastRequest("/api/maps.json").method);
            Assert.Equal("桜の里", Assert.Single(mapRegions).name);
            var mapDungeons = GameFixture.Await(App.proxy.map.Dungeons(1));
            // The region code is sent as a query parameter.
            Assert.Equal("/api/maps/dungeons.json?region_code=1", game.server.LastRequest("/api/maps/dungeons.json").path);
            Assert.Equal(new[] { 101, 102 }, mapDungeons.Select(d => d.code));

            var solo = GameFixture.Await(App.proxy.dungeon.SoloDungeonIndex());
            Assert.Equal("/api/dungeons", game.server.LastRequest("/api/dungeons").path);
            Assert.Equal(new[] { 1, 2 }, solo.dungeon_tabs.Select(t => t.code));
            Assert.Equal("/game_images/dungeon_tabs/main.png", solo.dungeon_tabs[0].bannar_path);
            Assert.Equal(App.core.player.id, solo.player.id);
            var multi = GameFixture.Await(App.proxy.dungeon.MultiDungeonIndex());
            // The multi flag shows up as "True", which is the text form of a C# bool.
            Assert.Equal("/api/dungeons?multi=True", game.server.LastRequest("/api/dungeons").path);
            Assert.Equal(new[] { 301 }, multi.dungeons.Select(d => d.code));

            var regions = GameFixture.Await(App.proxy.dungeon.RegionList(1));
            Assert.Equal("/api/dungeons/region_list?dungeon_tab_code=1", game.server.LastRequest("/api/dungeons/region_list").path);
            Assert.True(Assert.Single(regions.regions).isMainRegionType);
            var dungeons = GameFixture.Await(App.proxy.dungeon.DungeonList(1, 1));
            Assert.Equal("/api/dungeons/dungeon_list?dungeon_tab_code=1&region_code=1", game.server.LastRequest("/api/dungeons/dungeon_list").path);
            Assert.Equal(RewardType.Item, dungeons.dungeons[0].reward.content_type);
            Assert.Equal(11, dungeons.dungeons[1].before_story_code);
            // Dungeon 301 is marked as a warning dungeon.
            Assert.True(GameFixture.Await(App.proxy.dungeon.Show(301)).IsWarning);

            var supports = GameFixture.Await(App.proxy.dungeon.Supports(101));
            Assert.Equal("/api/dungeons/101/supports", game.server.LastRequest("/api/dungeons/101/supports").path);
            Assert.True(Assert.Single(supports.supports).real_player_flg);
            Assert.Equal(1, Assert.Single(supports.npcs).npc_code);

            var tips = GameFixture.Await(App.proxy.dungeon.Tips(101));
            Assert.Equal("/api/dungeons/tips?dungeon_code=101", game.server.LastRequest("/api/dungeons/tips").path);
            // The tips text is whatever the server's seed data holds under dungeons.tips.
            Assert.Equal((string)game.server.seed["dungeons"]["tips"], tips.tips);
        }

        [Fact]
        public void ASoloBattleStartAnswersTheBattleServerToConnectTo()
        {
            game.SignIn();

            // The arguments are dungeon 101, NPC deck id 5 and NPC code 1, and each one appears in
            // the request body below.
            var vo = GameFixture.Await(App.proxy.soloBattle.StartBattle(101, new List<int> { 5 }, new List<int> { 1 }));

            var body = game.server.LastRequest("/api/dungeons/start_battle").body;
            Assert.Equal(101, (int)body["dungeon_code"]);
            Assert.Equal(5, (int)body["npc_deck_ids"][0]);
            Assert.Equal(1, (int)body["npc_codes"][0]);
            Assert.True(vo.IsSolo);
            // The socket URL is the server URL with "http" replaced by "ws", followed by the
            // battle path and the battle and player ids.
            Assert.Equal(game.server.Url.Replace("http", "ws") + "/battle?battle_id=" + vo.id + "&player_id=" + App.core.player.id, vo.ws_url);
        }

        [Fact]
        public void AStoryStartAnswersTheStory()
        {
            game.SignIn();

            var vo = GameFixture.Await(App.proxy.dungeon.StartStoryDungeon(102));
            // This applies the reply to App.core.player, which the stamina check below relies on.
            DungeonScene.UpdatePlayerInfo(vo);

            Assert.Equal(102, (int)game.server.LastRequest("/api/dungeons/start_story").body["dungeon_code"]);
            Assert.Equal(11, vo.story_code);
            Assert.Equal(102, vo.dungeon_code);
            Assert.Equal("回復の札", vo.clear_reward.name);
            Assert.Equal(BattleResultVO.AfterDungeonSceneType.DungeonList, vo.after_scene_type);
            // After UpdatePlayerInfo, the client's stamina equals what the server stores.
            Assert.Equal((int)game.User.player["stamina"]["stamina"], App.core.player.stamina.stamina);
            // As StoryScene loads the dungeon's story.
            Assert.Equal("里の語らい", GameFixture.Await(App.proxy.story.ShowStory(vo.story_code)).story.title);
        }

        [Fact]
        public void ARoomIsMadeASecondPlayerJoinsAndTheFirstPlayersSubscriptionReceivesTheJoin()
        {
            game.SignIn();
            Assert.Equal(301, GameFixture.Await(App.proxy.dungeonEntry.NewRoom(301)).dungeon.code);
            // This makes a private room with no NPCs; the signed-in player becomes its owner.
            var entry = GameFixture.Await(App.proxy.dungeonEntry.CreateRoom(301, false, new List<int>())).dungeon_entry;
            var body = game.server.LastRequest("/api/dungeon_entries").body;
            Assert.Equal(301, (int)body["dungeon_code"]);
            Assert.False((bool)body["public_flg"]);
            Assert.Equal(App.core.player.id, entry.owner.id);
            // A member id of 0 marks the second seat as empty.
            Assert.Equal(0, entry.member1.id);
            var notifier = new Notifier();
            // The notifier collects the messages that arrive on the room's channel.
            var subscription = DungeonEntryScene.Subscribe(entry.id, notifier, () => { });
            var second = game.NewPlayer("二人目");
            try
            {
                // The test waits for the subscription to be live before the join, so the join
                // message cannot go out before anyone listens.
                Assert.True(Player.PumpUntil(() => subscription.subscribed));

                // The second player joins by the room number; the post answers 0.
                Assert.Equal(0, game.PostAs(second, "/api/dungeon_entries/join", new JsonObject { ["room_num"] = entry.room_num }));

                Assert.True(Player.PumpUntil(() => notifier.Count > 0));
                // The first message is decoded as a room change.
                var change = Message<ChangeDungeonEntry>(notifier.Dequeue());
                Assert.Equal("change_dungeon_entry", change.type);
                Assert.Equal(App.core.player.id, change.dungeon_entry.owner.id);
                // The second seat now holds the second player's id.
                Assert.Equal((int)second.player["id"], change.dungeon_entry.member1.id);
                Assert.Equal(entry.room_num, change.dungeon_entry.room_num);
            }
            finally
            {
                // This takes both players out of the room and ends the subscription, even when an
                // assert fails.
                Leave(second, subscription);
            }
        }

        [Fact]
        public void LeavingRemovesThePlayer()
        {
            game.SignIn();
            // Unlike the room above, this one is public.
            var entry = GameFixture.Await(App.proxy.dungeonEntry.CreateRoom(301, true, new List<int>())).dungeon_entry;
            var second = game.NewPlayer("二人目");
            try
            {
                // The second player joins by dungeon code alone, without a room number, and ends
                // up in this room.
                Assert.Equal(0, game.PostAs(second, "/api/dungeon_entries/join", new JsonObject { ["dungeon_code"] = 301 }));
                Assert.Equal(PlayerVO.STATUS.DUNGEON_ENTRY, GameFixture.Await(App.proxy.dungeonEntry.CheckStatus()).status);

                GameFixture.Await(App.proxy.dungeonEntry.Leave());

                Assert.Equal("POST", game.server.LastRequest("/api/dungeon_entries/leave").method);
                var room = GameFixture.Await(App.proxy.dungeonEntry.RoomInfo(entry.id)).dungeon_entry;
                // Once the owner leaves, ownership passes to the second player and the second seat
                // is empty again.
                Assert.Equal((int)second.player["id"], room.owner.id);
                Assert.Equal(0, room.member1.id);
                // The leaving player's status returns to NORMAL.
                Assert.Equal(PlayerVO.STATUS.NORMAL, GameFixture.Await(App.proxy.dungeonEntry.CheckStatus()).status);
            }
            finally
            {
                // There is no subscription to end in this test.
                Leave(second, null);
            }
        }

        [Fact]
        public void WhenARoomsBattleStartsItsPlayersStatusIsThatBattle()
        {
            game.SignIn();
            GameFixture.Await(App.proxy.dungeonEntry.CreateRoom(301, false, new List<int>()));
            try
            {
                // The debug call starts the room's battle right away.
                GameFixture.Await(App.proxy.dungeonEntry.DebugStartMultiBattle());

                // As DungeonEntryScene.Resume reads it.
                var vo = GameFixture.Await(App.proxy.dungeonEntry.CheckStatus());
                Assert.Equal(PlayerVO.STATUS.BATTLE, vo.status);
                // The battle in the status is a raid.
                Assert.True(vo.battle.IsRaid);
            }
            finally
            {
                // Fetching the battle result and removing "battle_results" clear the started
                // battle for later tests.
                GameFixture.Await(App.proxy.battleResult.Get());
                game.User.state.Remove("battle_results");
            }
        }

        [Fact]
        public void JoiningARoomThatDoesNotExistReachesTheCallerAsAnError()
        {
            game.SignIn();

            // An unknown room number makes the join throw.
            var error = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.dungeonEntry.JoinRoom("no-such-room")));

            // The room number is still sent as given.
            Assert.Equal("no-such-room", (string)game.server.LastRequest("/api/dungeon_entries/join").body["room_num"]);
            Assert.Equal("部屋が見つかりません。", error.Message);
        }

        [Fact]
        public void TheHelperListShownAgainHasNoHelperSelected()
        {
            game.SignIn();
            var vo = GameFixture.Await(App.proxy.dungeon.Supports(101));
            // Real-player supports and NPCs are shown in one list.
            var supports = vo.supports.Concat(vo.npcs).ToList();
            var go = GameFixture.Prefab(typeof(SupportListView));
            var row = GameFixture.Prefab(typeof(SupportCellView));
            try
            {
                // The list DungeonScene keeps between visits, with its scroll content and row prefab.
                var content = new GameObject("Content");
                content.transform.SetParent(go.transform, false);
                go.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                var list = go.GetComponent<SupportListView>();
                GameFixture.SetField(typeof(Shared.TableViewController<SupportInfo>), list, "cellBase", row);
                var unit = GameFixture.Prefab(typeof(Scenes.Unit.UnitCellView), typeof(Scenes.Unit.UnitIconAssets));
                unit.transform.SetParent(row.transform, false);
                // The row's unit cell gets four number images under "sortValue".
                for (var i = 1; i <= 4; i++)
                {
                    new GameObject("Number" + i).AddComponent<Image>().transform.SetParent(unit.FindDeep("sortValue").transform, false);
                }
                GameFixture.SetField(typeof(SupportCellView), row.GetComponent<SupportCellView>(), "unitCell", unit.GetComponent<Scenes.Unit.UnitCellView>());
                Action<DungeonSupportVO> none = _ => { };
                // The list is set up with three no-op callbacks.
                list.Init(supports, new SceneAssets(), none, none, none);
                // The first helper is marked as selected.
                list.UpdateSelectedFlg(new List<DungeonSupportVO> { supports[0] });

                // Back to the deck and forward again: a new list, then the display switch.
                list.Init(supports, new SceneAssets(), none, none, none);
                list.ChangeDisplayType(SupportDisplayType.Comment);
                // Frames are pumped until one cell exists for each support.
                Assert.True(Player.PumpUntil(() => content.GetComponentsInChildren<SupportCellView>().Length == supports.Count));
                // No cell shows its selected mark after the list is set up again.
                Assert.All(content.GetComponentsInChildren<SupportCellView>(), c => Assert.False(c.transform.Find("selected").gameObject.activeSelf));
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(row);
            }
        }

        [Fact]
        public void ADungeonWhoseEntryItemIsShortShowsTheShortItemWindowInsteadOfTheDeck()
        {
            game.SignIn();
            var vo = GameFixture.Await(App.proxy.dungeon.ShowDungeons(202));
            var go = GameFixture.Prefab(typeof(DungeonScene));
            try
            {
                // The items that DungeonScene.Init keeps from the reply, and the window as Init leaves it.
                var scene = go.GetComponent<DungeonScene>();
                // The items are set as Init would keep them, which is how the scene knows the held
                // count.
                GameFixture.SetField(typeof(DungeonScene), scene, "items", vo.items);
                var window = go.transform.Find("dungeonTriggerItemView");
                // The window starts hidden, as Init leaves it.
                window.gameObject.SetActive(false);
                var cell = GameFixture.Prefab(typeof(Scenes.Item.ItemCellView), typeof(Scenes.Item.ItemIconAssets));
                cell.transform.SetParent(window, false);
                GameFixture.SetField(typeof(DungeonTriggerItemView), window.GetComponent<DungeonTriggerItemView>(), "itemCell", cell.GetComponent<Scenes.Item.ItemCellView>());

                scene.OnClickDungeonCell(vo.dungeons.Single(d => d.code == 202));

                Assert.True(window.gameObject.activeSelf);
                // This shows 3 held out of the 5 needed, with the held count in red.
                Assert.Equal("<color=#f13333>3</color>/5", window.Find("itemNums").GetComponent<Text>().text);
                // The skip object is active once the click has run.
                Assert.True(go.transform.Find("dungeonSkipGO").gameObject.activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
            }
        }

        [Fact]
        public void ADungeonWithAGemClearRewardShowsNoRewardCell()
        {
            game.SignIn();
            var vo = GameFixture.Await(App.proxy.dungeon.DungeonList(1, 1)).dungeons.Single(d => d.code == 101);
            var go = GameFixture.Prefab(typeof(DungeonButtonCell));
            try
            {
                // The reward cell's number has its "Multi" mark, as in the prefab.
                var rewardCell = go.transform.Find("rewardCell");
                // A "Multi" image is added under the reward cell's number, as the prefab has it.
                new GameObject("Multi").AddComponent<Image>().transform.SetParent(rewardCell.Find("number"), false);
                var cell = go.GetComponent<DungeonButtonCell>();
                // The list reuses the cell: first for a dungeon with an item reward, then for one with a gem clear reward.
                cell.UpdateContent(new DungeonInfo(vo, new SceneAssets(), _ => { }, _ => { }, false));
                Assert.True(rewardCell.gameObject.activeSelf);
                // The reward on the same VO is replaced with a gem clear reward.
                vo.reward = RewardVO.Build(RewardType.QuestClearRewardGem, 0, 5, "石");

                // The same cell is reused with the changed VO, as the list reuses its cells.
                cell.UpdateContent(new DungeonInfo(vo, new SceneAssets(), _ => { }, _ => { }, false));

                Assert.False(rewardCell.gameObject.activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
            }
        }

        /// <summary>A room message as DungeonEntryScene reads it.</summary>
        private static T Message<T>(JsonData msg)
        {
            // The message's "data" is turned back into JSON text, its escape sequences are undone
            // with Regex.Unescape, and the result is parsed as T.
            return Regex.Unescape(msg["data"].ToJson()).From<T>();
        }

        /// <summary>
        /// Cleanup for the room tests: the second player leaves first. The signed-in player leaves
        /// only while the server still holds a user under this client's uuid. A live subscription
        /// is ended, with frames pumped until the unsubscribe callback runs. Last, the second
        /// player is removed from the server's users so later tests don't see it.
        /// </summary>
        private void Leave(User second, Subscription subscription)
        {
            game.PostAs(second, "/api/dungeon_entries/leave", new JsonObject());
            if (game.server.users.ContainsKey(Uuid.Instance.uuid))
            {
                game.PostAs(game.User, "/api/dungeon_entries/leave", new JsonObject());
            }
            if (subscription != null)
            {
                var done = false;
                App.proxy.faye.client.Unsubscribe(subscription.channel, _ => done = true);
                Player.PumpUntil(() => done);
            }
            game.server.users.Remove(second.uuid);
        }
    }
}
