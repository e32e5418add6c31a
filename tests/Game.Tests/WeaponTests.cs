/*
 * Tests the weapon proxy calls against the fixture's fake server. Each test signs in, awaits a
 * proxy task through GameFixture.Await, then checks both the request the server recorded (path,
 * method, body) and the parsed response. Tests that change server-side weapons (exchange, lock)
 * remove the user's "weapons" state in a finally block, so the change does not carry into other
 * tests of the shared "game" collection. The view tests build components on bare GameObjects or
 * prefabs and destroy them in finally.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Scenes.Weapon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Weapons (list, enhance, combine, exchange, lock) and the list's rules.</summary>
    [Collection("game")]
    public class WeaponTests
    {
        /// <summary>
        /// Shared by every test in the "game" collection and handed in through the constructor, so
        /// state left on it by one test is visible to the next.
        /// </summary>
        private readonly GameFixture game;

        public WeaponTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheWeaponListLoads()
        {
            game.SignIn();

            var vo = GameFixture.Await(App.proxy.weapon.Weapons());

            Assert.Equal("GET", game.server.LastRequest("/api/weapons.json").method);
            // The server keeps this order, and the indexes below depend on it: weapons[3] is 104.
            Assert.Equal(new[] { 101, 102, 103, 104, 105 }, vo.weapons.Select(w => w.id));
            Assert.Equal(WeaponType.Magic, vo.weapons[3].weapon_type);
            Assert.True(vo.weapons[3].locked);
            Assert.Equal(new List<int> { 20, 30, 40, 50 }, vo.weapons[0].evolve_max_levels);
            Assert.Equal(100, vo.max_weapon_num);
            // As WeaponScene.Init does, for the exp gauge.
            App.core.weaponExpMasterVOs = vo.exp_masters;
            // MaxExp reads App.core.weaponExpMasterVOs, so this value holds only because of the
            // assignment just above.
            Assert.Equal(300, WeaponExpMasterVO.MaxExp(10, 20));
        }

        [Fact]
        public void EnhanceSendsTheWeaponAndTheGuardFlag()
        {
            game.SignIn();

            var vo = GameFixture.Await(App.proxy.weapon.Enhance(102, true));

            var sent = game.server.LastRequest("/api/weapons/102/enhance");
            Assert.Equal("POST", sent.method);
            // The body is parsed JSON, so the flag is cast to bool before it is checked.
            Assert.True((bool)sent.body["guard_flg"]);
            Assert.True(vo.succeeded);
            Assert.Equal(102, vo.weapon.id);
            Assert.Equal(1, vo.weapon.enhance_rank);
        }

        [Fact]
        public void CombineSendsTheBaseAndTheMaterials()
        {
            game.SignIn();

            var show = GameFixture.Await(App.proxy.weapon.ShowCombine(101));
            Assert.NotNull(game.server.LastRequest("/api/weapons/101/show_combine"));
            Assert.Equal(101, show.weapon.id);
            Assert.Equal(5, show.material_weapons.Count);

            var vo = GameFixture.Await(App.proxy.weapon.Combine(101, new List<int> { 103, 105 }));

            var sent = game.server.LastRequest("/api/weapons/combine").body;
            Assert.Equal(101, (int)sent["base_weapon_id"]);
            // The material ids arrive as a JSON array and are cast to int one by one, so both
            // their order and their values are checked.
            Assert.Equal(new[] { 103, 105 }, sent["material_weapon_ids"].AsArray().Select(id => (int)id));
            Assert.Equal(101, vo.weapon.id);
            Assert.Equal(20 + 10, vo.add_exp);
        }

        [Fact]
        public void ExchangeSendsTheWeaponsAndGetsTheCurrencyAndTheRest()
        {
            game.SignIn();

            var currency = GameFixture.Await(App.proxy.weapon.WeaponExchangeList());
            // Gold, silver and bronze go into one array so a single assertion checks all three
            // amounts.
            Assert.Equal(new[] { 5, 20, 1000 }, new[] { currency.gold, currency.silver, currency.bronze });

            try
            {
                var vo = GameFixture.Await(App.proxy.weapon.WeaponExchange(new List<int> { 102, 105 }));

                var sent = game.server.LastRequest("/api/weapons/exchange").body;
                Assert.Equal(new[] { 102, 105 }, sent["weapon_ids"].AsArray().Select(id => (int)id));
                Assert.Equal(2, vo.exchange_num);
                // Exchanging 102 and 105 leaves 101, 103 and 104 in their original order.
                Assert.Equal(new[] { 101, 103, 104 }, vo.weapons.Select(w => w.id));
                Assert.Equal(100, vo.max_weapon_num);
                Assert.Equal(20, vo.before_currency.silver);
                // Gold stays at 5, silver goes from 20 to 30 and bronze from 1000 to 1050.
                Assert.Equal(new[] { 5, 30, 1050 }, new[] { vo.after_currency.gold, vo.after_currency.silver, vo.after_currency.bronze });
                // A fresh list call shows the exchange, so the server keeps the change between
                // requests; the finally block below undoes it.
                Assert.Equal(new[] { 101, 103, 104 }, GameFixture.Await(App.proxy.weapon.Weapons()).weapons.Select(w => w.id));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests get the unexchanged list back.
                game.User.state.Remove("weapons");
            }
        }

        [Fact]
        public void LockTogglesAndTheNextListShowsIt()
        {
            game.SignIn();
            try
            {
                var locked = GameFixture.Await(App.proxy.weapon.ToggleLock(101));
                Assert.Equal("POST", game.server.LastRequest("/api/weapons/101/toggle_lock").method);
                // 101 starts unlocked, so the first toggle locks it.
                Assert.True(locked.weapon.locked);
                Assert.True(GameFixture.Await(App.proxy.weapon.Weapons()).weapons.Single(w => w.id == 101).locked);

                // A second toggle flips the flag back, so each call inverts the state rather than
                // setting it.
                var unlocked = GameFixture.Await(App.proxy.weapon.ToggleLock(101));
                Assert.False(unlocked.weapon.locked);
                Assert.False(GameFixture.Await(App.proxy.weapon.Weapons()).weapons.Single(w => w.id == 101).locked);
            }
            finally
            {
                game.User.state.Remove("weapons");
            }
        }

        [Fact]
        public void TheListConditionsSortAndFilterTheWeapons()
        {
            game.SignIn();
            var weapons = GameFixture.Await(App.proxy.weapon.Weapons()).weapons;
            var go = new GameObject("WeaponList");
            try
            {
                var list = go.AddComponent<WeaponListParentView>();
                // Init has to run first: FilteredWeaponVOs takes only the conditions, so it
                // filters the weapons passed in here.
                list.Init(weapons, 7, null);
                var conditions = new WeaponListConditionInfo();

                // Level, descending; a tie goes to the higher rarity.
                Assert.Equal(new[] { 104, 102, 101, 103, 105 }, list.OrderedWeaponVOs(weapons, conditions).Select(w => w.id));

                // Rarity, ascending; a tie goes to the later weapon type.
                conditions.sortType = SortType.Rarity;
                conditions.orderType = OrderType.Asc;
                // Changing the sort type and the order on the same conditions object is enough to
                // reorder the list; nothing else is reset.
                Assert.Equal(new[] { 105, 101, 103, 102, 104 }, list.OrderedWeaponVOs(weapons, conditions).Select(w => w.id));

                // No spears, no locked weapons.
                conditions.weaponTypes[(int)WeaponType.Spear - 1] = false;
                conditions.locked = false;
                // Filtering comes first and ordering second, so the result is the rarity-ascending
                // order (105, 101, 103, 102, 104) without 102 and 104; 104 is the weapon the list
                // test showed as locked.
                Assert.Equal(new[] { 105, 101, 103 }, list.OrderedWeaponVOs(list.FilteredWeaponVOs(conditions), conditions).Select(w => w.id));
            }
            finally
            {
                Object.Destroy(go);
            }
        }

        [Fact]
        public void AWeaponIsExchangeableOnlyIfItYieldsSomeCurrency()
        {
            game.SignIn();
            var weapons = GameFixture.Await(App.proxy.weapon.Weapons()).weapons;
            var go = new GameObject("Weapon");
            try
            {
                // The scene is only added, never initialised, so IsExchangeable must work from the
                // weapon alone; it is passed as a method group to Where.
                var scene = go.AddComponent<WeaponScene>();

                // Bronze (101, 105), silver (102) or gold (104) alone is enough; 103 yields none.
                Assert.Equal(new[] { 101, 102, 104, 105 }, weapons.Where(scene.IsExchangeable).Select(w => w.id));
            }
            finally
            {
                Object.Destroy(go);
            }
        }

        [Fact]
        public void TheEnhanceGuardItemIsFoundByItsType()
        {
            game.SignIn();

            var show = GameFixture.Await(App.proxy.weapon.ShowEnhance(101));

            Assert.NotNull(game.server.LastRequest("/api/weapons/101/show_enhance.json"));
            Assert.Equal(ItemType.WeaponEnhanceGuard, show.guard_item.item_type);
            Assert.Equal(801, show.guard_item.code);
            Assert.Equal(2, show.guard_item.num);
            Assert.Equal(new[] { 701, 702 }, show.enhance_items.Select(i => i.code));

            var bought = GameFixture.Await(App.proxy.weapon.BuyEnhanceGuard(show.guard_item.code));

            // The body's item_code is the guard code returned by ShowEnhance, cast to int.
            Assert.Equal(801, (int)game.server.LastRequest("/api/players/buy_enhance_guard").body["item_code"]);
            Assert.Equal(801, bought.guard_item.code);
            // After the purchase, App.core.player's charge point must equal the one the response
            // carries.
            Assert.Equal(App.core.player.charge_point.Point, bought.charge_point.Point);
        }

        [Fact]
        public void TheRefineCostIsNotRedWhenTheOwnedBronzeEqualsIt()
        {
            game.SignIn();
            var vo = GameFixture.Await(App.proxy.weapon.ShowEnhance(101));
            // Owned bronze is set exactly equal to the cost, which is the boundary case: enough to
            // pay, so the cost should not turn red.
            vo.currency.bronze = vo.enhance_master.bronze;
            vo.enhance_master.item_infos.Clear(); // no materials, so no item icons to load
            var go = GameFixture.Prefab(typeof(WeaponEnhanceScene));
            // The weapon cell as its prefab holds it: icon sprites, an animator, a fill and a glow in each pip.
            var cell = GameFixture.Prefab(typeof(WeaponCellView), typeof(WeaponIconAssets), typeof(Animator));
            // The detail view's private cellView is pointed at the separately built cell so that
            // InitVO draws into it.
            GameFixture.SetField(typeof(WeaponEnhanceDetailView), go.FindDeep<WeaponEnhanceDetailView>("weaponDetailView"), "cellView", cell.GetComponent<WeaponCellView>());
            for (var i = 0; i < 20; i++)
            {
                // Twenty images spread over the ten pips evolves0 to evolves9: i from 0 to 9 adds
                // a Fill to pip i, and i from 10 to 19 adds a Glow to pip i minus 10, giving each
                // pip one of each.
                new GameObject(i < 10 ? "Fill" : "Glow").AddComponent<UnityEngine.UI.Image>().transform.SetParent(cell.FindDeep("evolves" + i % 10).transform);
            }
            var masters = App.core.itemMasters;
            // Only a guard item master is left, because the screen looks up the guard item by its
            // type; the original list is put back in finally.
            App.core.itemMasters = new List<ItemMasterVO> { new ItemMasterVO { item_type = ItemType.WeaponEnhanceGuard, name = "失敗守り" } };
            try
            {
                // As WeaponEnhanceScene.Init draws the screen.
                go.GetComponent<WeaponEnhanceScene>().InitVO(vo);
                // The first digit image of the bronze cost is sampled; its colour stands for the
                // whole number.
                var digit = go.FindDeep("requireBronze").FindDeep<UnityEngine.UI.Image>("imageList0");
                // White rather than red shows that owning exactly the cost counts as enough.
                Assert.Equal(Color.white, digit.color);
            }
            finally
            {
                App.core.itemMasters = masters;
                Object.Destroy(go);
                Object.Destroy(cell);
            }
        }
    }
}
