/*
 * Drives the battle client and its views against the fixture's test server and checks traffic in
 * both directions. Commands the client sends over the battle WebSocket are compared as JSON with
 * what the server recorded, and each reply type is parsed into its message class. Socket tests
 * open a proxy that sends init on open, pump frames with Player.PumpUntil until a queue count,
 * flag or close code is reached, and dispose the proxy in finally. Other tests load battle results
 * over REST, let close codes from the server decide whether a hand-built Battle scene shows its
 * win or lose cut-in, and fill the unit detail panel's buff and debuff rows. Tests that change the
 * fixture's seed or user state put it back in finally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Core;
using Core.Battle;
using Core.Battle.Command;
using Core.Battle.Message;
using Core.VO;
using Example;
using Proxies;
using Scenes.Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Battle and battle result.</summary>
    [Collection("game")]
    public class BattleTests
    {
        /// <summary>
        /// Injected through the "game" collection; its server keeps every recorded request and its
        /// user state across tests, so counts below are taken relative to what is already there.
        /// </summary>
        private readonly GameFixture game;

        public BattleTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>The battle server's URL as the client builds it from the battle start reply.</summary>
        private string BattleUrl()
        {
            // Replace turns the test server's http base into ws (and an https one into wss). The
            // open test checks the resulting path: /battle?battle_id=1&player_id= followed by the
            // signed-in player's id.
            return new BattleStartVO { id = 1, server = game.server.Url.Replace("http", "ws") + "/battle" }.ws_url;
        }

        /// <summary>The proxy as BattleClient opens it: the init command goes out on open.</summary>
        private WebSocketProxy Open()
        {
            // The name matters because CloseBy finds the socket's object by it. Init goes out in
            // the open callback, so the first queued message is the init reply, which is why the
            // tests wait for messageCount == 1 before sending anything.
            return WebSocketProxy.Init(BattleUrl(), "BattleWebSocketProxy", p => p.Send(new InitCommand().json));
        }

        /// <summary>Closes and disposes the proxy; a frame lets its object go, so the next one starts afresh.</summary>
        private static void Close(WebSocketProxy proxy)
        {
            proxy.Close();
            proxy.Dispose();
            StandInHost.PumpFrame();
        }

        private List<JsonObject> Sent()
        {
            // Locks the recorded request list while reading it. ToList copies out only the
            // WebSocket bodies (method "WS"), so requests recorded afterwards don't change a list
            // already taken.
            lock (game.server.requests)
            {
                return game.server.requests.Where(r => r.method == "WS").Select(r => r.body).ToList();
            }
        }

        [Fact]
        public void EachCommandGivesTheJsonThatTheServerReads()
        {
            game.SignIn();
            var proxy = Open();
            try
            {
                // Waits for the init reply so the init command is already among the recorded
                // requests when the count below is taken.
                Assert.True(Player.PumpUntil(() => proxy.messageCount == 1));
                var commands = new List<BattleCommand>
                {
                    new ReadyCommand(),
                    new FinishInitEffectCommand { player_num = 2 },
                    new SelectingUnitsCommand(new List<int> { 11 }),
                    new ChangeTargetCommand(21),
                    new StampCommand().SetCode(3),
                    new AutoCommand(),
                    new SpCommand(SpType.Shuffle).SetType(SpType.DrawOne),
                    new SpAbilityCommand(),
                    new NextUnitsCommand { selected_unit_ids = { 11, 12 } },
                    new FinishTurnEffectCommand(),
                    new FinishTurnEndEffectCommand()
                };
                // Socket traffic from earlier tests stays recorded, so the target is the current
                // count plus these eleven commands rather than a fixed number.
                var count = Sent().Count + commands.Count;
                foreach (var command in commands)
                {
                    proxy.Send(command.json);
                }

                Assert.True(Player.PumpUntil(() => Sent().Count == count));
                // The init sent on open heads the list, so these twelve entries match the last
                // twelve recorded bodies. The expected sp_type 1 is what the command holds after
                // SetType(SpType.DrawOne) follows the constructor's Shuffle. SetCode(3) gives code
                // 3, and the collection initializer fills selected_unit_ids with 11 and 12.
                var expected = new[]
                {
                    "{\"command\":\"init\"}",
                    "{\"command\":\"ready\"}",
                    "{\"command\":\"finish_init_effect\",\"player_num\":2}",
                    "{\"command\":\"selecting_units\",\"selecting_unit_ids\":[11]}",
                    "{\"command\":\"change_target\",\"target_id\":21}",
                    "{\"command\":\"stamp\",\"code\":3}",
                    "{\"command\":\"auto\"}",
                    "{\"command\":\"sp\",\"sp_type\":1}",
                    "{\"command\":\"sp_ability\"}",
                    "{\"command\":\"next_units\",\"selected_unit_ids\":[11,12]}",
                    "{\"command\":\"finish_turn_effect\"}",
                    "{\"command\":\"finish_turn_end_effect\"}"
                };
                // TakeLast relies on the server recording socket messages in the order they were
                // sent, since element i is compared with expected[i].
                var sent = Sent().TakeLast(expected.Length).ToList();
                for (var i = 0; i < expected.Length; i++)
                {
                    // DeepEquals compares parsed values, so whitespace in the expected strings
                    // doesn't matter. The failure message shows both sides.
                    Assert.True(JsonNode.DeepEquals(JsonNode.Parse(expected[i]), sent[i]), expected[i] + " <> " + sent[i].ToJsonString());
                }
            }
            finally
            {
                Close(proxy);
            }
        }

        [Fact]
        public void EachMessageTypeParsesFromTheServersJsonIntoItsClass()
        {
            game.SignIn();
            var proxy = Open();
            try
            {
                Assert.True(Player.PumpUntil(() => proxy.messageCount == 1));
                foreach (var command in new BattleCommand[] { new ReadyCommand(), new SelectingUnitsCommand(new List<int> { 11 }), new ChangeTargetCommand(21), new StampCommand(1), new AutoCommand(), new SpCommand(SpType.DrawOne), new SpAbilityCommand(), new NextUnitsCommand(), new FinishTurnEffectCommand() })
                {
                    proxy.Send(command.json);
                }
                // Seventeen queued messages: the init reply, still untaken, plus sixteen replies
                // to the nine commands. That is one of each type read below.
                Assert.True(Player.PumpUntil(() => proxy.messageCount == 17));
                // The last socket request being finish_turn_effect shows that every command
                // reached the server.
                Assert.Equal("finish_turn_effect", (string)game.server.LastRequest("/battle").body["command"]);

                var messages = new Dictionary<string, string>();
                // Each read of proxy.message takes one message off the queue, so the loop ends
                // once it is empty. Dictionary.Add throws if a type arrives twice, so each type
                // must come exactly once.
                while (proxy.messageCount > 0)
                {
                    var json = proxy.message;
                    messages.Add(json.From<BattleMessage>().type, json);
                }

                // Each stored JSON is parsed again into its own class; the BattleMessage parse
                // above only needed type to key the dictionary.
                var init = messages["init"].From<InitInfo>();
                Assert.Equal("式姫二", init.FindAllyUnitByID(12).name);
                Assert.Equal(WeaponType.Heal, init.players[0].units[1].weapon_type);
                Assert.Equal(TargetRange.All, init.players[0].units[0].sp_ability.target_info[0].target_range);
                Assert.Equal("見習い", init.players[0].title.name);
                Assert.Equal(AttrType.Green, init.enemies[0].attribute_type);
                Assert.Equal(2, init.sp_points.draw_1);
                Assert.Equal("stamp_001", init.stamps[0].graphic_code);
                Assert.Equal(10, messages["wait_start"].From<WaitStartInfo>().duration);

                var turnInit = messages["turn_init"].From<TurnInitInfo>();
                Assert.Equal(new[] { 11, 12 }, turnInit.players[0].hands.Select(h => h.id));
                Assert.Equal(DebuffType.Poison, turnInit.enemies[0].debuffs[0].type);
                Assert.Equal(WeaponType.Sword, turnInit.combo[0].weapon_type);
                Assert.Equal("かかってこい！", messages["enemy_lines"].From<EnemyLinesInfo>().lines[0].text);
                Assert.Equal(12, messages["draw_units"].From<DrawUnitsInfo>().draw_units[1].id);
                Assert.Equal(11, messages["selecting_units"].From<SelectingUnitsInfo>().selecting_units[0].id);
                Assert.Equal(21, messages["change_target"].From<ChangeTargetInfo>().target_id);
                Assert.Equal(1, messages["stamp"].From<StampInfo>().stamp.stamp_code);
                Assert.True(messages["auto_result"].From<AutoResultInfo>().auto_flg);
                Assert.Equal(SpType.DrawOne, messages["sp_result"].From<SpResultInfo>().sp_type);
                Assert.True(messages["sp_ability_result"].From<SpAbilityResultInfo>().sp_ability_flg);
                Assert.Equal(1, messages["sp_ability"].From<SpAbilityInfo>().player_id);
                Assert.Equal(11, messages["next_units"].From<NextUnitsInfo>().player.units[0].id);
                Assert.Equal(UnitType.Enemy, messages["pre_attack"].From<PreAttackInfo>().sortedActions[0].unit_type);

                var turnResult = messages["turn_result"].From<TurnResultInfo>();
                // Single fails unless the turn result holds exactly one ally action group.
                var attack = turnResult.ally_actions.Single().actions[0];
                Assert.Equal(ActionType.Attack, attack.action_type);
                Assert.True(attack.result.attacks[0].damages[0].critical_flg);
                Assert.Equal(50, turnResult.enemy_actions.Single().actions[0].result.attacks[0].damages[0].damage);
                Assert.False(turnResult.sp_cooperation.isEnable);
                Assert.Equal(50, messages["regene"].From<RegeneInfo>().regenes[0].amount);
                Assert.True(messages["battle_result"].From<BattleResultInfo>().isWinner);
            }
            finally
            {
                Close(proxy);
            }
        }

        [Fact]
        public void TheProxySendsInitOnOpenQueuesTheRepliesInOrderAndHandsOnTheCloseCode()
        {
            game.SignIn();
            // Stays 0 until the close handler runs, so the wait below ends only on a close.
            var code = 0;
            var proxy = Open();
            proxy.onClose = (_, e) => code = e.Code;
            try
            {
                Assert.True(Player.PumpUntil(() => proxy.messageCount == 1));
                var request = game.server.LastRequest("/battle");
                // The query carries battle id 1 from BattleUrl and the signed-in player's id.
                Assert.Equal("/battle?battle_id=1&player_id=" + App.core.player.id, request.path);
                Assert.Equal("init", (string)request.body["command"]);
                Assert.Equal("init", proxy.message.From<BattleMessage>().type);

                proxy.Send(new ReadyCommand().json);
                Assert.True(Player.PumpUntil(() => proxy.messageCount == 4));
                // Array elements are evaluated left to right, and each read dequeues one message,
                // so the array holds the four replies in arrival order.
                var types = new[] { proxy.message, proxy.message, proxy.message, proxy.message }.Select(m => m.From<BattleMessage>().type);
                Assert.Equal(new[] { "wait_start", "turn_init", "enemy_lines", "draw_units" }, types);
                // An empty queue gives null.
                Assert.Null(proxy.message);

                // On this command the test server closes the socket with the close code from its
                // seed, the value CloseCodesFinishTheBattleOnlyWhereTheStateAsks saves and
                // changes.
                proxy.Send(new FinishTurnEndEffectCommand().json);
                Assert.True(Player.PumpUntil(() => code != 0));
                Assert.Equal((int)BattleClient.CloseCode.Win, code);
            }
            finally
            {
                // Only Dispose here: in a passing run the server has already closed the socket.
                proxy.Dispose();
                StandInHost.PumpFrame();
            }
        }

        [Fact]
        public void TheBattleResultAndWhetherOneExistsLoad()
        {
            game.SignIn();

            var result = GameFixture.Await(App.proxy.battleResult.Get());

            // LastRequest matches by path prefix. The same prefix finds /api/battle_results/exists
            // at the end.
            Assert.Equal("GET", game.server.LastRequest("/api/battle_results").method);
            Assert.Equal(101, result.dungeon_code);
            Assert.True(result.IsRankUp);
            Assert.True(result.IsReview);
            Assert.Equal(BattleResultVO.AfterDungeonSceneType.DungeonList, result.after_scene_type);
            Assert.Equal(new[] { true, false }, result.dungeon_achievements.Select(a => a.isCompleted));
            Assert.Equal(RewardType.Item, result.drops[0].content_type);
            Assert.Equal(new[] { 11, 12 }, result.units.Select(u => u.id));

            Assert.True(GameFixture.Await(App.proxy.battleResult.Exists()).exists);
            Assert.Equal("/api/battle_results/exists", game.server.LastRequest("/api/battle_results").path);
        }

        [Fact]
        public void ABattleExistsForBattleScenesResumeUntilItsResultOfItsDungeonIsTaken()
        {
            game.SignIn();
            try
            {
                // Starting a battle in dungeon 201 leaves a result for this user on the server,
                // which the next two calls see.
                GameFixture.Await(App.proxy.soloBattle.StartBattle(201, new List<int>(), new List<int>()));

                Assert.True(GameFixture.Await(App.proxy.player.ExistBattle()).exists);
                // Getting the result takes it, so the next ExistBattle reports none.
                Assert.Equal(201, GameFixture.Await(App.proxy.battleResult.Get()).dungeon_code);
                Assert.False(GameFixture.Await(App.proxy.player.ExistBattle()).exists);
            }
            finally
            {
                // Removing the user's battle_results state brings the seed's result back, the
                // dungeon 101 one that TheBattleResultAndWhetherOneExistsLoad expects, whatever
                // order the tests run in.
                game.User.state.Remove("battle_results");
            }
        }

        /// <summary>
        /// The parts of the Battle scene that a closing battle reaches, as the scene holds them (its
        /// prefab is not in the source): the scene, its menu and server info, and the UI effect with
        /// the win and lose cut-ins.
        /// </summary>
        private static BattleScene BuildScene()
        {
            var go = new GameObject("Battle");
            // The object stays inactive while components are added and private fields are set.
            // Unity runs Awake on an inactive object's components only when it is activated at the
            // end, so the scene starts with its cut-ins and _uiEffect in place.
            go.SetActive(false);
            var scene = go.AddComponent<BattleScene>();
            go.AddComponent<BattleMenu>();
            go.AddComponent<BattleServerInfo>();
            var effect = new GameObject("UIEffect", typeof(Image), typeof(BattleUIEffect));
            effect.transform.SetParent(go.transform);
            var uiEffect = effect.GetComponent<BattleUIEffect>();
            foreach (var name in new[] { "_winCutIn", "_loseCutIn" })
            {
                var cutIn = new GameObject(name, typeof(Animator));
                // Cut-ins start inactive, so a true activeSelf in CutIn means the close turned one
                // on.
                cutIn.SetActive(false);
                cutIn.transform.SetParent(effect.transform);
                // GameFixture.SetField fills the private Animator field named like the cut-in
                // object.
                GameFixture.SetField(uiEffect.GetType(), uiEffect, name, cutIn.GetComponent<Animator>());
            }
            GameFixture.SetField(scene.GetType(), scene, "_uiEffect", uiEffect);
            go.SetActive(true);
            return scene;
        }

        private static bool CutIn(BattleScene scene, string name)
        {
            return scene.gameObject.FindDeep(name, true).activeSelf;
        }

        /// <summary>
        /// The client as BattleScene creates it (on start and again on resume); it opens the socket
        /// and sends init. Returns once the init reply has been taken (the server info holds it).
        /// </summary>
        private BattleClient Connect(BattleScene scene)
        {
            var info = scene.GetComponent<BattleServerInfo>();
            // Both are cleared so the wait below sees this connection's init, and EndBeforeAnyTurn
            // sees this connection's result rather than values left on the same scene by an
            // earlier connect.
            info.initInfo = null;
            info.battleResultInfo = null;
            var client = BattleClient.Create(new BattleView(scene, new BattleUnitView(scene)), new ConnectInfo { serverURL = BattleUrl() });
            // Parented to the scene, the client is destroyed along with it in the close-code
            // test's cleanup.
            client.transform.SetParent(scene.transform);
            Assert.True(Player.PumpUntil(() => info.initInfo != null));
            return client;
        }

        /// <summary>Runs the close and returns once the battle's socket has closed and a frame has handled it.</summary>
        private static void CloseBy(System.Action close)
        {
            var closed = false;
            // GameObject.Find returns a single object with this name, so an earlier battle's proxy
            // object must already be gone for this to pick the live socket.
            var socket = GameObject.Find("BattleWebSocketProxy").GetComponent<WebSocketClient>();
            System.EventHandler<CloseEventArgs> onClose = (_, e) => closed = true;
            // Subscribed before close() runs, so a close that happens inside it is still seen.
            socket.OnClose += onClose;
            close();
            Assert.True(Player.PumpUntil(() => closed));
            // Unsubscribed so this handler doesn't stay on the socket for later closes.
            socket.OnClose -= onClose;
            StandInHost.PumpFrame();
        }

        /// <summary>Takes the battle to its end state before any turn began: the state that asks for a forced finish.</summary>
        private static void EndBeforeAnyTurn(BattleScene scene)
        {
            // Sent through the running client. The wait then needs a battle result in this
            // connection's server info, which Connect cleared.
            new FinishTurnEffectCommand().Send();
            Assert.True(Player.PumpUntil(() => scene.GetComponent<BattleServerInfo>().battleResultInfo != null));
        }

        [Fact]
        public void CloseCodesFinishTheBattleOnlyWhereTheStateAsks()
        {
            game.SignIn();
            // The seed's close code is saved to be put back in finally, since the lose case
            // rewrites it.
            var close = game.server.seed["battle"]["replies"]["finish_turn_end_effect"]["close"];
            var win = BuildScene();
            var lose = BuildScene();
            try
            {
                // Win while the battle runs: the state doesn't ask.
                var client = Connect(win);
                CloseBy(() => new FinishTurnEndEffectCommand().Send());
                Assert.False(CutIn(win, "_winCutIn"));

                // Pause (the client's own close, 1005) where the state asks: ignored.
                client.Close();
                // A fresh client on the same scene; Connect clears the stored init and result
                // first.
                client = Connect(win);
                EndBeforeAnyTurn(win);
                CloseBy(client.Close);
                Assert.False(CutIn(win, "_winCutIn"));

                // Win where the state asks: the win cut-in starts.
                client = Connect(win);
                EndBeforeAnyTurn(win);
                CloseBy(() => new FinishTurnEndEffectCommand().Send());
                Assert.True(CutIn(win, "_winCutIn"));
                Assert.False(CutIn(win, "_loseCutIn"));
                // Closes the finished client so the next Connect opens a new socket.
                client.Close();

                // Lose where the state asks: the lose cut-in starts.
                game.server.seed["battle"]["replies"]["finish_turn_end_effect"]["close"] = (int)BattleClient.CloseCode.Lose;
                // The lose case uses a second scene whose cut-ins are untouched, so the win cut-in
                // already started on the first scene can't affect it.
                client = Connect(lose);
                EndBeforeAnyTurn(lose);
                CloseBy(() => new FinishTurnEndEffectCommand().Send());
                Assert.True(CutIn(lose, "_loseCutIn"));
                Assert.False(CutIn(lose, "_winCutIn"));
                client.Close();
            }
            finally
            {
                // A copy goes back because the saved node may still belong to the seed if the test
                // stopped before the Lose write, and a JsonNode can't have two parents.
                game.server.seed["battle"]["replies"]["finish_turn_end_effect"]["close"] = close.DeepClone();
                BattleClient.Finish();
                StandInHost.PumpFrame();
                Object.Destroy(win.gameObject);
                Object.Destroy(lose.gameObject);
                StandInHost.PumpFrame();
            }
        }

        /// <summary>
        /// The unit's detail as BattlePlayerUnit.Buffered and Cured feed it: each call passes the unit's
        /// whole list, and only that row is rebuilt.
        /// </summary>
        [Fact]
        public void ASecondBuffShowsEachBuffOnceAndACureOfTheLastDebuffLeavesNoDebuffIcon()
        {
            // The same list is changed and passed again, as Buffered does. The second SetBuffInfo
            // has to replace the buff row rather than add to it, or AttackUp would show twice.
            var detail = NewPlayerDetail();
            var buffs = new List<BuffInfo> { new BuffInfo(BuffType.AttackUp, 3) };
            detail.SetBuffInfo(buffs, 1);
            detail.SetDebuffInfo(new List<DebuffInfo> { new DebuffInfo(DebuffType.Poison, 3) }, 1);
            buffs.Add(new BuffInfo(BuffType.DamageCut, 4));
            detail.SetBuffInfo(buffs, 1);
            // An empty debuff list stands for a cure of the only debuff, Poison.
            detail.SetDebuffInfo(new List<DebuffInfo>(), 1);
            // Unity's Destroy takes effect at the end of the frame, so a frame is pumped before
            // the icons are counted.
            StandInHost.PumpFrame();

            Assert.Equal(new[] { BuffType.AttackUp, BuffType.DamageCut }, detail.transform.Find("buffArea").GetComponentsInChildren<BuffIcon>().Select(b => b.buff.type));
            Assert.Empty(detail.transform.Find("debuffArea").GetComponentsInChildren<BuffIcon>());
            Object.Destroy(detail.gameObject);
            StandInHost.PumpFrame();
        }

        /// <summary>Five icons make a page: seven buffs make two, and the right arrow leads to the second.</summary>
        [Fact]
        public void SevenBuffsMakeTwoPagesOfIcons()
        {
            var detail = NewPlayerDetail();
            var left = detail.gameObject.FindDeep("leftArrow");
            var right = detail.gameObject.FindDeep("rightArrow");

            // Seven AttackUp buffs with durations 2 to 8; at five icons a page they fill a page of
            // 5 and a page of 2.
            detail.SetBuffInfo(Enumerable.Range(0, 7).Select(i => new BuffInfo(BuffType.AttackUp, i + 2)).ToList(), 1);
            StandInHost.PumpFrame();
            // On the first page the right arrow shows, since a second page exists.
            Assert.True(right.activeSelf);
            detail.OnClickRightArrow();
            StandInHost.PumpFrame();
            // The second page is the last, so after moving there the left arrow shows and the
            // right one hides.
            Assert.True(left.activeSelf);
            Assert.False(right.activeSelf);

            Object.Destroy(detail.gameObject);
            StandInHost.PumpFrame();
        }

        /// <summary>The unit's detail panel with its icon prefabs, started as the battle starts it.</summary>
        private static PlayerDetail NewPlayerDetail()
        {
            var icons = GameFixture.Prefab(typeof(IconAssets), typeof(BuffIconAsset)).GetComponent<IconAssets>();
            var detail = GameFixture.Prefab(typeof(PlayerDetail)).GetComponent<PlayerDetail>();
            // Both rows get the same BuffIcon prefab, set on the private fields by reflection
            // before Init uses them.
            GameFixture.SetField(typeof(PlayerDetail), detail, "buffPrefab", GameFixture.Prefab(typeof(BuffIcon)));
            GameFixture.SetField(typeof(PlayerDetail), detail, "debuffPrefab", GameFixture.Prefab(typeof(BuffIcon)));
            // A frame is pumped before Init so the panel's own start-up has already run.
            StandInHost.PumpFrame();
            detail.Init(icons, null);
            return detail;
        }
    }
}
