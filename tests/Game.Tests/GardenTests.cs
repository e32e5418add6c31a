/*
 * Exercises the garden feature through the game's proxy against the fixture server. Each API test
 * signs in, awaits a proxy call, and checks both the request the server last recorded for that
 * path and the value object returned to the caller. Many tests then reload the garden to show the
 * change was stored. The remaining tests drive scene code directly: weighted random picks, effect
 * totals, unit tap reactions, the upgrade dialog's item icons, and wall placement in a room. Scene
 * tests build their GameObjects from fixture prefabs and destroy them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Core;
using Core.VO;
using Example;
using Scenes.Garden;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The garden.</summary>
    [Collection("game")]
    public class GardenTests
    {
        private readonly GameFixture game;

        public GardenTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void AGardenLoads()
        {
            game.SignIn();

            var vo = GameFixture.Await(App.proxy.garden.Get());

            // The recorded request shows the load is a plain GET with no garden id appended to the
            // path.
            var sent = game.server.LastRequest("/api/gardens");
            Assert.Equal("GET", sent.method);
            Assert.Equal("/api/gardens", sent.path);
            var current = vo.current_garden;
            // For the seeded player, the current garden is the first entry in the gardens list.
            Assert.Equal(vo.gardens[0].id, current.id);
            Assert.Equal("紅の庭", current.name);
            Assert.Equal((int)GardenCodeType.Red, current.garden_code);
            Assert.Equal(20, current.max_objects_num);
            // Only objects placed in the current garden appear here. Object 12 is held but not
            // placed, and it shows up only in the full garden_objects list further down.
            Assert.Equal(new[] { 11, 13 }, current.garden_objects.Select(o => o.id));
            var rack = current.garden_objects[1];
            Assert.Equal(-2f, rack.x);
            Assert.True(rack.flip);
            Assert.Equal(GardenObjectType.Upgradable, rack.garden_object_type);
            Assert.Equal(GardenActionType.Wall, rack.action_type);
            Assert.Equal(GardenEffectType.AttackUp, rack.effect_type);
            // The path is the garden object bundle prefix joined with the object's graphic name.
            Assert.Equal(AssetBundles.Paths.garden_object + "obj_303", rack.path);
            var unit = current.units.Single();
            Assert.Equal(1, unit.id);
            Assert.Equal(0.5f, unit.y);
            Assert.Equal(AssetBundles.Paths.char_chip + "c_2101", unit.path);
            Assert.Equal("青空", current.garden_background.name);
            Assert.Equal(4, current.garden_floor.repeat_num);
            Assert.False(current.garden_wall.transparency);
            Assert.Equal(new[] { 11, 12, 13 }, vo.garden_objects.Select(o => o.id));
            Assert.Equal(new[] { 1, 2 }, vo.units.Select(u => u.id));
            Assert.Equal(500, vo.currencies.bronze);
            Assert.Equal("walk_l_01", vo.motions.unit[0].unit_motion_left);
            // Grade master prices arrive as a ready-made display string, not as numbers.
            Assert.Equal("金0 銀2 銅100", vo.garden_object_grade_masters[0].prices);
        }

        [Fact]
        public void AnObjectIsPutAndRemovedAndEachShowsInTheNextLoad()
        {
            game.SignIn();
            try
            {
                // PutObject takes x, y, flip and then the object id. The request body confirms
                // that each value landed in its own field.
                var put = GameFixture.Await(App.proxy.garden.PutObject(0.5f, -1.25f, true, 12));
                var sent = game.server.LastRequest("/api/gardens/put_object").body;
                Assert.Equal(0.5f, (float)sent["x"]);
                Assert.Equal(-1.25f, (float)sent["y"]);
                Assert.True((bool)sent["flip"]);
                Assert.Equal(12, (int)sent["garden_object_id"]);
                Assert.Equal(12, put.id);
                Assert.Equal("梅の木", put.name);
                Assert.Equal(-1.25f, put.y);

                // Reloading proves the placement was stored and not only echoed in the put reply.
                // The position, the flip and the membership in the garden's id list all match.
                var vo = GameFixture.Await(App.proxy.garden.Get());
                var placed = vo.current_garden.garden_objects.Single(o => o.id == 12);
                Assert.Equal(0.5f, placed.x);
                Assert.Equal(-1.25f, placed.y);
                Assert.True(placed.flip);
                Assert.Contains(12, vo.gardens.Single(g => g.id == vo.current_garden.id).garden_object_ids);

                var removed = GameFixture.Await(App.proxy.garden.RemoveObject(12));
                Assert.Equal(12, (int)game.server.LastRequest("/api/gardens/remove_object").body["garden_object_id"]);
                Assert.Equal(12, removed.removed_object_id);

                // After removal, both the placed objects and the garden's id list are back to the
                // seed's 11 and 13.
                vo = GameFixture.Await(App.proxy.garden.Get());
                Assert.Equal(new[] { 11, 13 }, vo.current_garden.garden_objects.Select(o => o.id));
                Assert.Equal(new[] { 11, 13 }, vo.gardens.Single(g => g.id == vo.current_garden.id).garden_object_ids);
            }
            finally
            {
                // Dropping the user's gardens state undoes the put even when an assert fails
                // midway, so later tests don't inherit the change.
                game.User.state.Remove("gardens");
            }
        }

        [Fact]
        public void AUnitIsPutAndRemovedAndEachShowsInTheNextLoad()
        {
            game.SignIn();
            try
            {
                // Unlike PutObject, which takes the coordinates first, PutUnit takes the unit id
                // and then x and y.
                var put = GameFixture.Await(App.proxy.garden.PutUnit(2, 2f, -0.5f));
                var sent = game.server.LastRequest("/api/gardens/put_unit").body;
                Assert.Equal(2, (int)sent["unit_id"]);
                Assert.Equal(2f, (float)sent["x"]);
                Assert.Equal(-0.5f, (float)sent["y"]);
                Assert.Equal(2, put.id);
                Assert.Equal("雪", put.name);

                var vo = GameFixture.Await(App.proxy.garden.Get());
                // The new unit is appended after the seeded unit 1, so index 1 holds its
                // coordinates.
                Assert.Equal(new[] { 1, 2 }, vo.current_garden.units.Select(u => u.id));
                Assert.Equal(2f, vo.current_garden.units[1].x);
                Assert.Equal(-0.5f, vo.current_garden.units[1].y);

                var removed = GameFixture.Await(App.proxy.garden.RemoveUnit(2));
                Assert.Equal(2, (int)game.server.LastRequest("/api/gardens/remove_unit").body["unit_id"]);
                Assert.Equal(2, removed.removed_unit_id);

                vo = GameFixture.Await(App.proxy.garden.Get());
                Assert.Equal(new[] { 1 }, vo.current_garden.units.Select(u => u.id));
            }
            finally
            {
                game.User.state.Remove("gardens");
            }
        }

        [Fact]
        public void BackgroundFloorWallAndNameChangeAndTheNextLoadShowsThem()
        {
            game.SignIn();
            try
            {
                // Id 2 is used for the background, floor and wall alike. Each reply carries that
                // item's own data: its name, repeat count or transparency.
                var bg = GameFixture.Await(App.proxy.garden.ChangeBackground(2));
                Assert.Equal(2, (int)game.server.LastRequest("/api/gardens/change_background").body["garden_background_id"]);
                Assert.Equal("夕焼け", bg.name);

                var floor = GameFixture.Await(App.proxy.garden.ChangeFloor(2));
                Assert.Equal(2, (int)game.server.LastRequest("/api/gardens/change_floor").body["garden_floor_id"]);
                Assert.Equal(6, floor.repeat_num);

                var wall = GameFixture.Await(App.proxy.garden.ChangeWall(2));
                Assert.Equal(2, (int)game.server.LastRequest("/api/gardens/change_wall").body["garden_wall_id"]);
                Assert.True(wall.transparency);

                var name = GameFixture.Await(App.proxy.garden.ChangeName("ひだまりの庭"));
                Assert.Equal("ひだまりの庭", (string)game.server.LastRequest("/api/gardens/change_name").body["new_name"]);
                Assert.Equal("ひだまりの庭", name.new_name);

                // A single reload after all four changes shows that none of them overwrote
                // another.
                var current = GameFixture.Await(App.proxy.garden.Get()).current_garden;
                Assert.Equal("夕焼け", current.garden_background.name);
                Assert.Equal("板の間", current.garden_floor.name);
                Assert.Equal("障子", current.garden_wall.name);
                Assert.Equal("ひだまりの庭", current.name);
            }
            finally
            {
                game.User.state.Remove("gardens");
            }
        }

        [Fact]
        public void LevelUpAndProductsSendTheObjectAndTheirRepliesReachTheCaller()
        {
            game.SignIn();

            // The level-up reply carries the whole object list along with currencies and upgrade
            // items, so the caller has to search it for the object it levelled.
            var levelUp = GameFixture.Await(App.proxy.garden.LevelUpObject(13));
            Assert.Equal(13, (int)game.server.LastRequest("/api/gardens/level_up_object").body["garden_object_id"]);
            // As GardenScene.LevelUpGardenObject finds the object in the reply.
            var rack = levelUp.garden_objects.Find(o => o.id == 13);
            Assert.Equal("刀掛け", rack.name);
            Assert.True(rack.can_level_up);
            Assert.Equal(500, levelUp.currencies.bronze);
            Assert.Equal(5, levelUp.upgradable_items.Single().num);

            // Object 12 is the seed's held but unplaced object. The product reply pairs what was
            // collected with that object's state and the player's currency.
            var product = GameFixture.Await(App.proxy.garden.GetProductsFromObject(12));
            Assert.Equal(12, (int)game.server.LastRequest("/api/gardens/get_products_from_object").body["garden_object_id"]);
            Assert.Equal("銅貨", product.product_name);
            Assert.Equal(30, product.num);
            Assert.Equal(12, product.garden_object.id);
            Assert.Equal(GardenProductType.Bronze, product.garden_object.product_type);
            Assert.False(product.garden_object.isMaxProductNum);
            Assert.Equal(500, product.currency.bronze);
        }

        [Fact]
        public void AnotherPlayersGardenLoadsForAVisit()
        {
            game.SignIn();
            // A second player on the server, with a garden of its own.
            var other = game.NewPlayer("ともだち");
            // The seed garden is deep-cloned so that these edits give the second player its own
            // copy and leave the shared seed untouched.
            var garden = game.server.seed["gardens"].DeepClone();
            garden["current_garden_id"] = 9001;
            garden["gardens"][0]["id"] = 9001;
            garden["gardens"][0]["name"] = "ともだちの庭";
            // Only object 12 is placed in the friend's garden, which keeps the visit result
            // distinct from the player's own 11 and 13.
            garden["gardens"][0]["garden_object_ids"] = new JsonArray(12);
            // The second garden also gets a new id, so the visited list holds 9001 and 9002
            // instead of ids shared with the signed-in player.
            garden["gardens"][1]["id"] = 9002;
            other.state["gardens"] = garden;
            try
            {
                // Passing a garden id makes the proxy put that id in the request path.
                var vo = GameFixture.Await(App.proxy.garden.Get(9001));

                Assert.Equal("/api/gardens/9001", game.server.LastRequest("/api/gardens/9001").path);
                Assert.Equal(9001, vo.current_garden.id);
                Assert.Equal("ともだちの庭", vo.current_garden.name);
                Assert.Equal(new[] { 12 }, vo.current_garden.garden_objects.Select(o => o.id));
                Assert.Equal(new[] { 9001, 9002 }, vo.gardens.Select(g => g.id));

                // Loading without an id afterwards still returns the signed-in player's own
                // garden.
                var own = GameFixture.Await(App.proxy.garden.Get()).current_garden;
                Assert.NotEqual(9001, own.id);
                Assert.Equal("紅の庭", own.name);
            }
            finally
            {
                // Removing the second player from the server's users keeps it from showing up in
                // later tests.
                game.server.users.Remove(other.uuid);
            }
        }

        [Fact]
        public void PuttingAnObjectThePlayerDoesNotHoldReachesTheCallerAsAnError()
        {
            game.SignIn();

            // The server's error message reaches the caller as the message of a plain Exception
            // thrown from Await.
            var error = Assert.Throws<Exception>(() => GameFixture.Await(App.proxy.garden.PutObject(0f, 0f, false, 999)));

            Assert.Equal(999, (int)game.server.LastRequest("/api/gardens/put_object").body["garden_object_id"]);
            Assert.Equal("置物が見つかりません。", error.Message);
            // The failed put leaves the placed objects exactly as seeded.
            Assert.Equal(new[] { 11, 13 }, GameFixture.Await(App.proxy.garden.Get()).current_garden.garden_objects.Select(o => o.id));
        }

        [Fact]
        public void RandomIndexPicksByWeightAndNeverAZeroWeight()
        {
            // The weights are 20, 0, 20 and 60 out of 100. Index 3 should come up about three
            // times as often as index 0, and index 1 never. Over 1000 draws, the loose more-than
            // check is close to certain.
            var picks = Enumerable.Range(0, 1000).Select(_ => GardenUtil.RandomIndex(new[] { 20, 0, 20, 60 })).ToList();
            Assert.Equal(new[] { 0, 2, 3 }, picks.Distinct().OrderBy(i => i));
            Assert.True(picks.Count(i => i == 3) > picks.Count(i => i == 0));

            // When only one weight is non-zero, every draw lands on it.
            Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal(1, GardenUtil.RandomIndex(new List<int> { 0, 5, 0 })));
            // No weight at all falls back to the first index.
            Assert.Equal(0, GardenUtil.RandomIndex(new List<int> { 0, 0 }));
        }

        [Fact]
        public void EffectValuesAddUpTheStatsAndDescribeTheOtherEffects()
        {
            var ev = new EffectValues();
            foreach (var vo in new[]
            {
                new GardenObjectVO { effect_type = GardenEffectType.AttackUp, effect_value = 25 },
                new GardenObjectVO { effect_type = GardenEffectType.AttackUp, effect_value = 10 },
                new GardenObjectVO { effect_type = GardenEffectType.AttributeAttackUp, effected_attribute_type = AttrType.Blue, effect_value = 5 },
                new GardenObjectVO { effect_type = GardenEffectType.AttributeDefenseUp, effected_attribute_type = AttrType.None, effect_value = 7 },
                new GardenObjectVO { effect_type = GardenEffectType.HpUp, effect_value = 30 },
                new GardenObjectVO { effect_type = GardenEffectType.ItemDropUp, enhancement_label = "ドロップ率", effect_value = 15, enhancement_effect_ratio = 99 },
                new GardenObjectVO { effect_type = GardenEffectType.RankPointUp, garden_object_type = GardenObjectType.Upgradable, enhancement_label = "ランクP", effect_value = 99, enhancement_effect_ratio = 25 },
                new GardenObjectVO { effect_type = GardenEffectType.DefenseUp, effect_value = 5, enhancement_type = GardenEnhancementType.StaminaSpeedUp, garden_object_type = GardenObjectType.Generatable, enhancement_label = "AP回復", enhancement_effect_ratio = 50 },
                new GardenObjectVO { enhancement_type = GardenEnhancementType.RankExpUp, enhancement_label = "ランク経験値", effect_value = 20, enhancement_effect_ratio = 99 }
            })
            {
                ev.Update(vo);
            }

            // 25 + 10 from the two AttackUp objects.
            Assert.Equal(35, ev.attack);
            Assert.Equal(5, ev.attr_attack_b);
            // The AttributeDefenseUp with attribute None adds to no attribute field, so its 7
            // appears nowhere and every other attribute total stays 0.
            Assert.Equal(0, ev.attr_attack_r + ev.attr_attack_g + ev.attr_defence_r + ev.attr_defence_b + ev.attr_defence_g);
            Assert.Equal(30, ev.hp);
            Assert.Equal(5, ev.defence);
            // Each percent is a tenth of a value chosen by object type. The Upgradable and
            // Generatable objects use enhancement_effect_ratio (25 gives 2.5%, 50 gives 5%), and
            // the others use effect_value (15 gives 1.5%, 20 gives 2%). The DefenseUp entry both
            // adds 5 defence and contributes a description through its enhancement.
            Assert.Equal(new[] { "ドロップ率 +1.5%", "ランクP +2.5%", "AP回復 +5%", "ランク経験値 +2%" }, ev.descriptions);
        }

        [Fact]
        public void TheFourthTapOnAUnitThatChangesAfterThreeTapsShowsItsSecondReaction()
        {
            game.SignIn();
            var vo = GameFixture.Await(App.proxy.garden.Get());
            // Two weight-1 motions for pattern 1, one with status 1 and one with status 2, mean
            // the emotion sprite name shows which status was chosen.
            vo.motions.unit = new List<GardenUnitMotionVO>
            {
                new GardenUnitMotionVO { pattern = 1, status = 1, unit_motion = "happy", unit_motion_kind = 1, unit_balloon = "balloon_normal", unit_emotion = "fun_01", weight = 1 },
                new GardenUnitMotionVO { pattern = 1, status = 2, unit_motion = "angry", unit_motion_kind = 1, unit_balloon = "balloon_think", unit_emotion = "anger_01", weight = 1 }
            };
            var unitVO = vo.current_garden.units[0];
            // A trans_tap_num of 3 is the tap count after which the unit switches to its second
            // reaction.
            unitVO.trans_tap_num = 3;
            // The unit as GardenScene.InitGardenUnit and StartToWalk build it; a tap reaches TapUnit through OnPointerClick.
            var sceneGO = GameFixture.Prefab(typeof(GardenAssets), typeof(GardenCamera));
            try
            {
                var scene = sceneGO.AddComponent<GardenScene>();
                scene.gardenVO = vo;
                var go = new GameObject("c_2101", typeof(NavMeshAgent));
                go.transform.SetParent(sceneGO.transform, false);
                foreach (var part in new[] { new GameObject("Forward", typeof(Script_SpriteStudio_Root)), new GameObject("MoveHandler", typeof(GardenMove)), new GameObject("Collision", typeof(GardenCollisoin), typeof(MeshFilter), typeof(MeshRenderer)) })
                {
                    // With worldPositionStays false, each child keeps its local position and ends
                    // up at the unit's origin.
                    part.transform.SetParent(go.transform, false);
                }
                var unit = go.AddComponent<GardenUnit>();
                var camera = sceneGO.GetComponent<GardenCamera>();
                unit.Init(scene, unitVO, GameFixture.Prefab(typeof(GardenBalloon)).GetComponent<GardenBalloon>(), camera);
                unit.InitWalker(camera);
                var emotion = unit.balloon.transform.Find("emotion").GetComponent<SpriteRenderer>();

                for (var tap = 1; tap <= 3; tap++)
                {
                    // OnPointerClick is given null event data. These three taps stay in the first
                    // reaction.
                    unit.moveHandler.OnPointerClick(null);
                }
                Assert.True(Player.PumpUntil(() => emotion.sprite != null));
                Assert.Equal("fun_01", emotion.sprite.name);

                // Clearing the sprite lets the next wait tell the fourth tap's reaction apart from
                // the one already shown.
                emotion.sprite = null;
                unit.moveHandler.OnPointerClick(null);
                Assert.True(Player.PumpUntil(() => emotion.sprite != null));
                Assert.Equal("anger_01", emotion.sprite.name);
            }
            finally
            {
                // Destroying the scene root also destroys the unit parented under it.
                UnityEngine.Object.Destroy(sceneGO);
            }
        }

        [Fact]
        public void ARequiredItemWithoutAnIconLeavesTheNextItemsIconInItsOwnSlot()
        {
            game.SignIn();
            var vo = GameFixture.Await(App.proxy.garden.Get());
            // Object 13 is the seed's upgradable rack.
            var rack = vo.garden_objects.Single(o => o.id == 13);
            // A second required item whose icon is loaded, after the first whose icon is not.
            var whetstone = new ItemVO { code = 702, name = "砥石", graphic_code = "item_702", required_num = 1 };
            // The whetstone is appended as the second required item, after the seed's item whose
            // icon is never registered.
            vo.garden_object_grade_masters[0].require_items_info.Add(whetstone);
            var sceneGO = GameFixture.Prefab(typeof(GardenAssets));
            var dialogGO = GameFixture.Prefab(typeof(GardenUpgradableInfoDialogView));
            try
            {
                var scene = sceneGO.AddComponent<GardenScene>();
                var whetstoneIcon = new Sprite { name = "item_702" };
                // Only the whetstone's icon is put in sceneAssets under its icon_path.
                scene.sceneAssets[whetstone.icon_path] = whetstoneIcon;
                // The first two item slots get item cells with their icon assets, as the prefab holds them.
                var cells = new List<Scenes.Item.ItemCellView>();
                foreach (var slot in new[] { "itemView/requireItems0", "itemView/requireItems1" })
                {
                    var cell = GameFixture.Prefab(typeof(Scenes.Item.ItemCellView), typeof(Scenes.Item.ItemIconAssets));
                    cell.transform.SetParent(dialogGO.transform.Find(slot), false);
                    cells.Add(cell.GetComponent<Scenes.Item.ItemCellView>());
                    // SetField sets each slot's itemCellView field to the cell created for that
                    // slot.
                    GameFixture.SetField(typeof(GardenUpgradableRequireItemView), dialogGO.transform.Find(slot).GetComponent<GardenUpgradableRequireItemView>(), "itemCellView", cells.Last());
                }
                var dialog = dialogGO.GetComponent<GardenUpgradableInfoDialogView>();
                dialog.Init(scene, vo);

                dialog.Show(rack, sceneGO.GetComponent<GardenAssets>(), _ => { });

                // Icons are matched to their own slots. The missing first icon leaves slot 0
                // empty, and the whetstone's icon stays in slot 1 instead of moving forward.
                Assert.Null(cells[0].transform.Find("icon").GetComponent<Image>().sprite);
                Assert.Same(whetstoneIcon, cells[1].transform.Find("icon").GetComponent<Image>().sprite);
            }
            finally
            {
                UnityEngine.Object.Destroy(sceneGO);
                UnityEngine.Object.Destroy(dialogGO);
            }
        }

        /// <summary>In a 1x2 room the back wall is at wallZ (10.88) and the left wall at -wallX (-5.44).</summary>
        [Fact]
        public void WallItemsInARectangularRoomGoToTheRoomsOwnWalls()
        {
            // SetRoomSize is called on the type, so the size is shared by every test. The finally
            // block sets it back to Room1x1.
            GardenRoom.SetRoomSize(GardenRoom.RoomType.Room1x2);
            var item = new GameObject("wallItem").AddComponent<GardenItem>();
            try
            {
                item.actionType = GardenActionType.Wall;
                var v = new Vector3(1f, 0f, 3f);
                // An item at x 1, z 3 is moved onto the back wall.
                GardenRoom.CorrectPos(item, ref v);
                Assert.Equal(10.88, v.z, 3);
                v = new Vector3(-3f, 0f, -1f);
                GardenRoom.CorrectPos(item, ref v);
                // An item at x -3, z -1 goes to the left wall instead.
                Assert.Equal(-5.44, v.x, 3);

                // An EntireWall item at the same position also lands on the back wall.
                item.actionType = GardenActionType.EntireWall;
                v = new Vector3(1f, 0f, 3f);
                GardenRoom.CorrectPos(item, ref v);
                Assert.Equal(10.88, v.z, 3);
            }
            finally
            {
                GardenRoom.SetRoomSize(GardenRoom.RoomType.Room1x1);
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }
    }
}
