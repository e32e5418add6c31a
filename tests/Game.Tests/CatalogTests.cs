/*
 * Checks the catalog calls of App.proxy.catalog against the fixture's test server. Each test
 * asserts the request that went out (method, path or query) and reads fields of the parsed reply,
 * including the filters the catalog screens apply to them. The achievement panels are built from
 * prefabs and fed the unit and weapon replies to check their gauge texts. The two reward tests
 * claim a reward, see its status change, and expect a second claim to fail with the server's
 * message. They remove the user's catalogs state in finally so other tests read the seed's data
 * again.
 */
using System;
using System.Linq;
using Core;
using Core.VO;
using Scenes.Catalog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The catalog (units, weapons, enemies, stories, regions) and its rewards.</summary>
    [Collection("game")]
    public class CatalogTests
    {
        private readonly GameFixture game;

        public CatalogTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheUnitsAndAUnitsDetailLoad()
        {
            game.SignIn();

            var units = GameFixture.Await(App.proxy.catalog.GetUnitsIndex()).units;

            Assert.Equal("GET", game.server.LastRequest("/api/catalogs/units").method);
            Assert.Equal(new[] { 101, 102, 106 }, units.Select(u => u.code));
            // As CatalogScene.SetUnitState pages the detail: only the units got.
            Assert.Equal(new[] { 101, 102 }, units.Where(u => u.get_flg).Select(u => u.code));
            Assert.Equal(WeaponType.Magic, units[1].weapon_type);

            var detail = GameFixture.Await(App.proxy.catalog.GetUnitDetail(101));

            Assert.NotNull(game.server.LastRequest("/api/catalogs/units/101"));
            Assert.Equal("一緒に行こう！", detail.unit.catalog_speech);
            Assert.Equal("illustration/c_101", detail.unit.illustration_path);
            // Assert.Single fails unless there is exactly one story, and returns it.
            Assert.Equal(1, Assert.Single(detail.stories).code);
        }

        [Fact]
        public void TheWeaponsLoad()
        {
            game.SignIn();

            var weapons = GameFixture.Await(App.proxy.catalog.GetWeaponsIndex()).weapons;

            Assert.Equal("GET", game.server.LastRequest("/api/catalogs/weapons").method);
            Assert.Equal(new[] { 1001, 1002, 1006 }, weapons.Select(w => w.code));
            // 1006 is the one weapon not owned, the one the magic and rarity 4 gauges below count
            // as missing.
            Assert.False(weapons[2].get_flg);
            Assert.Equal(WeaponType.Spear, weapons[1].weapon_type);
            Assert.Equal(WeaponVO.IconPath(1001), weapons[0].icon_path);
        }

        [Fact]
        public void BothAchievementPanelsCountTheReply()
        {
            game.SignIn();
            var units = GameFixture.Prefab(typeof(CatalogUnitAchivementView)).GetComponent<CatalogUnitAchivementView>();
            var weapons = GameFixture.Prefab(typeof(CatalogWeaponAchivementView)).GetComponent<CatalogWeaponAchivementView>();

            units.Init(GameFixture.Await(App.proxy.catalog.GetUnitsIndex()));
            weapons.Init(GameFixture.Await(App.proxy.catalog.GetWeaponsIndex()));

            // Each gauge shows owned/total: unit 106 (a bow) and weapon 1006 (magic, rarity 4) are not owned.
            Assert.Equal("所持 2/3", Shown(units, "totalText"));
            // Each gauge counts owned over total of its kind. The only bow unit, 106, is unowned,
            // so 0/1, while the only red unit is owned.
            Assert.Equal("0/1", Shown(units.transform.Find("bowGauge"), "rateText"));
            Assert.Equal("1/1", Shown(units.transform.Find("redGauge"), "rateText"));
            Assert.Equal("0/1", Shown(weapons.transform.Find("magicGauge"), "rateText"));
            // The spear gauge reads 1/1 because 1002, the spear, is owned.
            Assert.Equal("1/1", Shown(weapons.transform.Find("spearGauge"), "rateText"));
            Assert.Equal("0/1", Shown(weapons.transform.Find("rarity04Gauge"), "rateText"));
        }

        private static string Shown(Component view, string text)
        {
            // Takes a Component so both a view and a gauge's Transform can be passed. The text is
            // looked up by child name.
            return view.transform.Find(text).GetComponent<Text>().text;
        }

        [Fact]
        public void TheEnemiesOfARegionAndAnEnemysDetailLoad()
        {
            game.SignIn();

            var vo = GameFixture.Await(App.proxy.catalog.GetEnemiesIndex(1));

            // The query carries region_code=1. The "?" in the prefix keeps a detail path such as
            // /api/catalogs/enemies/2001 from matching.
            Assert.Equal("/api/catalogs/enemies?region_code=1", game.server.LastRequest("/api/catalogs/enemies?").path);
            Assert.Equal(1, vo.region.code);
            Assert.True(vo.region.show_reward);
            Assert.Equal(new[] { 2001, 2002 }, vo.catalogs.Select(c => c.code));
            // As EnemyCatalogView's reward filter and CatalogScene's detail paging pick them.
            Assert.Equal(new[] { 2001 }, vo.catalogs.Where(c => c.status == CatalogEnemyRewardStatus.Achieve).Select(c => c.code));
            // A num above zero also picks only 2001, the enemy whose detail is loaded next.
            Assert.Equal(new[] { 2001 }, vo.catalogs.Where(c => c.num > 0).Select(c => c.code));

            var detail = GameFixture.Await(App.proxy.catalog.GetEnemyDetail(2001)).catalog;

            Assert.NotNull(game.server.LastRequest("/api/catalogs/enemies/2001"));
            Assert.Equal("鬼火", detail.enemy_unit.name);
            Assert.Equal("illustration/e_2001", detail.illustration_path);
            Assert.Equal(11, Assert.Single(detail.dungeons).code);
            // Reward 1 still reads Achieve here; AnEnemyDefeatRewardIsReceivedOnce turns it to
            // Complete, and its cleanup keeps this test independent of run order.
            Assert.Equal(new[] { CatalogDefeatStatus.Achieve, CatalogDefeatStatus.UnAchieve }, detail.rewards.Select(r => r.status));
            Assert.Equal(RewardType.Bronze, detail.rewards[0].reward.content_type);
        }

        [Fact]
        public void TheMainAndEventStoriesLoad()
        {
            game.SignIn();

            var main = GameFixture.Await(App.proxy.catalog.GetMainStories()).regions;

            Assert.Equal("GET", game.server.LastRequest("/api/catalogs/main_stories").method);
            Assert.True(main.All(r => r.isMainRegionType));
            Assert.Equal(new[] { 1, 2 }, main.Select(r => r.code));
            Assert.Equal("旅立ち", Assert.Single(main[0].stories).title);

            var events = GameFixture.Await(App.proxy.catalog.GetEventStories()).regions;

            Assert.Equal("GET", game.server.LastRequest("/api/catalogs/event_stories").method);
            var region = Assert.Single(events);
            Assert.True(region.isEventRegionType);
            Assert.Equal(2, Assert.Single(region.stories).code);
        }

        [Fact]
        public void TheRegionsLoad()
        {
            game.SignIn();

            var regions = GameFixture.Await(App.proxy.catalog.GetRegionList()).regions;

            Assert.Equal("GET", game.server.LastRequest("/api/catalogs/regions").method);
            Assert.Equal(new[] { 1, 2, 101 }, regions.Select(r => r.code));
            // As EnemyCatalogView splits them: Shikihime regions go with the main ones.
            Assert.Equal(new[] { 1, 2 }, regions.Where(r => r.isMainRegionType).Select(r => r.code));
            Assert.Equal(new[] { 101 }, regions.Where(r => r.isEventRegionType).Select(r => r.code));
            Assert.Equal(RegionType.Shikihime, regions[1].region_type);
            Assert.Equal("始まりの村", regions[0].name);
        }

        [Fact]
        public void AnEnemyDefeatRewardIsReceivedOnce()
        {
            game.SignIn();
            try
            {
                // Claims reward 1 of enemy 2001, the one in Achieve status in the seed.
                var vo = GameFixture.Await(App.proxy.catalog.RewardDefeatItem(2001, 1));

                var sent = game.server.LastRequest("/api/catalogs/enemies/2001/reward_defeat_item");
                Assert.Equal("POST", sent.method);
                Assert.Equal(1, (int)sent.body["reward_code"]);
                Assert.Equal(RewardType.Bronze, vo.reward.content_type);
                // GetNameWithNum puts the reward's amount after ×, here 1000.
                Assert.Equal("文×1000", vo.reward.GetNameWithNum());
                // Once claimed, the reward's status reads Complete in a fresh detail load.
                Assert.Equal(CatalogDefeatStatus.Complete, GameFixture.Await(App.proxy.catalog.GetEnemyDetail(2001)).catalog.rewards[0].status);

                // A second claim fails, and the exception carries the server's error text.
                var again = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.catalog.RewardDefeatItem(2001, 1)));
                Assert.Equal("受け取れる報酬がありません。", again.Message);
            }
            finally
            {
                // Removing the user's catalogs state brings back the seed's statuses for the other
                // tests.
                game.User.state.Remove("catalogs");
            }
        }

        [Fact]
        public void ARegionCompletionRewardIsReceivedOnce()
        {
            game.SignIn();
            try
            {
                var vo = GameFixture.Await(App.proxy.catalog.RewardRegionComplete(1));

                Assert.Equal("POST", game.server.LastRequest("/api/catalogs/regions/1/reward_complete").method);
                Assert.Equal(RewardType.Item, vo.reward.content_type);
                Assert.Equal("経験の巻物×5", vo.reward.GetNameWithNum());
                // Claiming the reward also marks the region complete in the enemy index.
                Assert.True(GameFixture.Await(App.proxy.catalog.GetEnemiesIndex(1)).region.complete_flg);

                var again = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.catalog.RewardRegionComplete(1)));
                Assert.Equal("受け取れる報酬がありません。", again.Message);
            }
            finally
            {
                game.User.state.Remove("catalogs");
            }
        }
    }
}
