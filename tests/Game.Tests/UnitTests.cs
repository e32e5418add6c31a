/*
 * Exercises the unit screens end to end. Each server-backed test signs in through the shared
 * GameFixture, calls App.proxy.unit or App.proxy.masterProxy, and checks two things: the request
 * that game.server.LastRequest recorded, and the decoded reply. Other tests build views from
 * GameFixture.Prefab or bare GameObjects, set private fields through GameFixture.SetField and
 * assert on what the view shows. All tests in the "game" collection share one fixture. So a test
 * that changes App.core fields or the user's server state restores them in a finally block, and
 * every GameObject it creates is destroyed there as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Scenes.Unit;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Units.</summary>
    [Collection("game")]
    public class UnitTests
    {
        /// <summary>
        /// One instance is shared by every test in the "game" collection. Its server, user and the
        /// App globals outlive each test, which is why the tests restore whatever they change.
        /// </summary>
        private readonly GameFixture game;

        /// <summary>
        /// xUnit hands the collection's single GameFixture to each new instance of this class, so
        /// this is one instance per test.
        /// </summary>
        public UnitTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheUnitListAndTheMastersLoadIntoAppCore()
        {
            game.SignIn();
            // Saved before anything is assigned, so the finally block can put back the global
            // master list that the loaded masters replace for the duration of the checks.
            var masters = App.core.unitExpMasterVOs;
            try
            {
                // GameFixture.Await returns the proxy's decoded reply. For a server error it
                // throws instead, as the missing-unit test shows.
                var vo = GameFixture.Await(App.proxy.unit.Units());
                // As UnitScene.Init keeps them.
                App.core.unitExpMasterVOs = vo.unit_exp_masters;

                // LastRequest fetches the most recent request recorded for a path. Here it shows
                // the unit list is fetched with GET.
                Assert.Equal("GET", game.server.LastRequest("/api/units.json").method);
                // The fixture's list holds six units, with ids 1 to 6 in that order. The sort and
                // exp-bar tests below rely on this same data.
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, vo.units.Select(u => u.id));
                var unit = vo.units[0];
                Assert.Equal("桜", unit.name);
                Assert.Equal(RarityType.Rare, unit.rarity_type);
                Assert.Equal(AttrType.Red, unit.attribute_type);
                Assert.Equal(2, unit.inDeckInt);
                // The face icon path joins the server-assets root, the char_face_icon folder and
                // the file name c_101.png. The 101 matches the code used for the master lookup
                // below.
                Assert.Equal("Assets/ServerAssets/" + AssetBundles.Paths.char_face_icon + "/c_101.png", unit.face_icon_path);
                Assert.True(vo.selected_deck.IsUnitInDeck(1));
                Assert.Equal(1.5f, vo.exp_enhancements.red_exp_up_ratio);
                // Asserted while the loaded masters are in App.core, which is the state this
                // static lookup is checked under. It yields 120 for the arguments 10 and 20.
                Assert.Equal(120, UnitExpMasterVO.MaxExp(10, 20));
            }
            finally
            {
                // Restored even if an assertion above fails, so the next test sees the masters it
                // started with.
                App.core.unitExpMasterVOs = masters;
            }

            // No level is passed here. The query still carries level=0, and SRare goes out as
            // rarity_type=3. The reply's level is 1, so it is not an echo of the query.
            var master = GameFixture.Await(App.proxy.masterProxy.UnitDetail(101, RarityType.SRare));
            Assert.Equal("/api/master/unit.json?code=101&rarity_type=3&level=0", game.server.LastRequest("/api/master/unit.json").path);
            Assert.Equal("桜", master.name);
            Assert.Equal(RarityType.SRare, master.rarity_type);
            Assert.Equal(1, master.level);

            // The weapon lookup sends the level it is given (5), and the reply reports the same
            // level back.
            var weapon = GameFixture.Await(App.proxy.masterProxy.WeaponDetail(201, 5));
            Assert.Equal("/api/master/weapon.json?code=201&level=5", game.server.LastRequest("/api/master/weapon.json").path);
            Assert.Equal("桜花刀", weapon.name);
            Assert.Equal(5, weapon.level);
        }

        [Fact]
        public void TheDetailAndSkinPagesShowTheChosenUnit()
        {
            game.SignIn();

            // The detail page is keyed by unit id in the path alone; there is no query string.
            var detail = GameFixture.Await(App.proxy.unit.GetUnitDetailIndex(1));
            Assert.Equal("/api/units/1", game.server.LastRequest("/api/units/1").path);
            Assert.Equal(1, detail.id);
            Assert.Equal(new[] { "はじめての出会い", "桜の木の下で" }, detail.episodes.Select(e => e.title));
            // The bless bonus is nested under the hp block of the detail reply.
            Assert.Equal(40, detail.hp.bless_bonus_hp);

            var skin = GameFixture.Await(App.proxy.unit.ShowSkin(1));
            Assert.Equal("/api/units/1/show_skin", game.server.LastRequest("/api/units/1/show_skin").path);
            // The skin page lists avatar codes 101 and 1011. Code 1011 is the one the
            // avatar-change test switches to.
            Assert.Equal(new[] { 101, 1011 }, skin.unit.avatars.Select(a => a.code));
        }

        [Fact]
        public void ComposeSendsTheUnitAndTheItemAndTheReplyReachesTheCaller()
        {
            game.SignIn();

            // The compose page offers items 11 and 12 and carries two level masters.
            var page = GameFixture.Await(App.proxy.unit.ShowCompose(1));
            Assert.Equal("/api/units/1/show_compose", game.server.LastRequest("/api/units/1/show_compose").path);
            Assert.Equal(new[] { 11, 12 }, page.compose_items.Select(i => i.id));
            Assert.Equal(2, page.unit_level_masters.Count);

            // The arguments are unit 1, item 12 and count 3. The unit id goes in the path, while
            // the item and count travel in the body as item_id and item_num.
            var vo = GameFixture.Await(App.proxy.unit.AddExp(1, 12, 3));
            var sent = game.server.LastRequest("/api/units/1/add_exp");
            Assert.Equal(12, (int)sent.body["item_id"]);
            Assert.Equal(3, (int)sent.body["item_num"]);
            Assert.Equal(1, vo.unit.id);
            // The reply's unit is the composed unit at level 10, the value the caller receives.
            Assert.Equal(10, vo.unit.level);
        }

        [Fact]
        public void EvolveSendsTheUnitAndTheReplyReachesTheCaller()
        {
            game.SignIn();

            var page = GameFixture.Await(App.proxy.unit.ShowEvolve(1));
            Assert.Equal("/api/units/1/show_evolve", game.server.LastRequest("/api/units/1/show_evolve").path);
            // Single() also proves the page holds exactly one evolve item before the test inserts
            // another one ahead of it.
            Assert.Equal(2, page.evolve_items.Single().required_num);
            Assert.True(page.unit.can_evolve);

            // The first required item's icon is not in the assets; the second item keeps its own icon.
            var go = GameFixture.Prefab(typeof(UnitEvolveView));
            // Everything after the prefab is built runs inside try, so the view is destroyed even
            // when an assertion fails.
            try
            {
                // The rarity marks hold Fill and Glow images, as the prefab does.
                foreach (var blank in go.GetComponentsInChildren<Image>(true).Where(i => i.name.Contains("EvolveBlanks")))
                {
                    // The false argument keeps each child's local transform, so the new images sit
                    // under the blank mark just as authored ones would.
                    new GameObject("Fill").AddComponent<Image>().transform.SetParent(blank.transform, false);
                    new GameObject("Glow").AddComponent<Image>().transform.SetParent(blank.transform, false);
                }
                // Inserting at index 0 makes the server's item second. Its icon_path is then the
                // only key in SceneAssets, and the inserted i11 item has no asset.
                page.evolve_items.Insert(0, new ItemVO { code = 11, graphic_code = "i11" });
                var icon = new Sprite { name = "i10" };
                // SceneAssets maps an icon path to a sprite through its indexer. Init gets null as
                // its first argument, and the page holds both items.
                go.GetComponent<UnitEvolveView>().Init(null, page, new Scenes.SceneAssets { [page.evolve_items[1].icon_path] = icon });
                // requireItems1 is the second slot, and the sprite must be that exact instance.
                // This shows a missing first icon does not shift or blank the icon of the item
                // after it.
                Assert.Same(icon, go.transform.Find("itemsView/requireItems1/itemCellView/icon").GetComponent<Image>().sprite);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
            }

            // Evolve is sent as a POST on the unit's path, and the reply carries the unit at its
            // new rarity.
            var vo = GameFixture.Await(App.proxy.unit.Evolve(1));
            Assert.Equal("POST", game.server.LastRequest("/api/units/1/evolve").method);
            Assert.Equal(1, vo.unit.id);
            Assert.Equal(RarityType.Rare, vo.unit.rarity_type);
        }

        [Fact]
        public void CustomSendsTheUnitAndTheCustomAndTheReplyShowsItDone()
        {
            game.SignIn();
            // Adding a custom changes the user's units state on the fixture. The finally block
            // removes that "units" entry so the change does not carry into other tests sharing the
            // fixture.
            try
            {
                var page = GameFixture.Await(App.proxy.unit.ShowCustom(1));
                Assert.Equal("/api/units/1/show_custom", game.server.LastRequest("/api/units/1/show_custom").path);
                Assert.Equal(3, page.max_row);
                Assert.Equal(500, page.currency.silver);
                // Before the add, the first custom is not owned and the second is marked special.
                Assert.False(page.customs[0].has_custom);
                Assert.True(page.customs[1].isSpecialCustom);

                // The custom code travels in the body as custom_code, while the unit id goes in
                // the path.
                var vo = GameFixture.Await(App.proxy.unit.Custom(1, 1001));
                Assert.Equal(1001, (int)game.server.LastRequest("/api/units/1/add_custom").body["custom_code"]);
                Assert.Equal(1, vo.unit.id);
                // Only the added code 1001 turns owned in the reply; 1002 stays unowned, so the
                // flag is set per custom.
                Assert.True(vo.customs.Single(c => c.code == 1001).has_custom);
                Assert.False(vo.customs.Single(c => c.code == 1002).has_custom);
            }
            finally
            {
                game.User.state.Remove("units");
            }
        }

        [Fact]
        public void BlessSendsTheUnitAndTheReplyReachesTheCaller()
        {
            game.SignIn();

            var shown = GameFixture.Await(App.proxy.unit.GetUnitBlessIndex(1));
            Assert.Equal("/api/units/1/show_bless", game.server.LastRequest("/api/units/1/show_bless").path);
            // Both the show reply and the add reply report shihou_point 3, and the add is sent as
            // a POST.
            Assert.Equal(3, shown.shihou_point);

            var vo = GameFixture.Await(App.proxy.unit.PostUnitBlessIndex(1));
            Assert.Equal("POST", game.server.LastRequest("/api/units/1/add_bless").method);
            Assert.Equal(3, vo.shihou_point);
        }

        [Fact]
        public void TheAvatarChangesSendTheUnitAndTheAvatarAndTheListShowsIt()
        {
            game.SignIn();
            try
            {
                // The avatar code goes in the body as avatar_code, and the reply names the chosen
                // outfit.
                var avatar = GameFixture.Await(App.proxy.unit.UpdateSelectedSkin(1, 1011));
                Assert.Equal(1011, (int)game.server.LastRequest("/api/units/1/change_avatar").body["avatar_code"]);
                Assert.Equal("浴衣", avatar.name);
                // As UnitSkinView then refreshes the list.
                var units = GameFixture.Await(App.proxy.unit.Units());
                // The refreshed list shows the new avatar 1011. Its illustration path is the one
                // UnitVO.IllustrationPath builds from that code.
                Assert.Equal(1011, units.units.Single(u => u.id == 1).avatar.code);
                Assert.Equal(UnitVO.IllustrationPath(1011), units.units.Single(u => u.id == 1).illustration_path);

                // The garden change sends both the code and default_flg false. The reply echoes
                // both and marks the avatar selected.
                var garden = GameFixture.Await(App.proxy.unit.UpdateGardenAvatar(1, 2011, false));
                var sent = game.server.LastRequest("/api/units/1/change_garden_avatar").body;
                Assert.Equal(2011, (int)sent["garden_avatar_code"]);
                Assert.False((bool)sent["default_flg"]);
                Assert.Equal(2011, garden.code);
                Assert.False(garden.default_flg);
                Assert.True(garden.selected);
            }
            finally
            {
                // Both avatar changes write into the user's units state, so it is cleared here
                // whether or not the asserts pass.
                game.User.state.Remove("units");
            }
        }

        [Fact]
        public void TheOutfitPickerShownAgainMarksNoOutfitAsPicked()
        {
            // This test needs no sign-in or server; the list is built purely from in-memory
            // GardenAvatarVOs.
            var go = new GameObject("AvatarList");
            var row = GameFixture.Prefab(typeof(Scenes.Garden.AvatarListChildView));
            // A bare GardenAssets component is created only to be handed to the list's Init.
            var assets = new GameObject("GardenAssets").AddComponent<Scenes.Garden.GardenAssets>();
            try
            {
                // Rows of one outfit slot.
                GameFixture.Prefab(typeof(Scenes.Garden.AvatarSelectItem)).transform.SetParent(row.transform, false);
                var content = new GameObject("Content").transform;
                content.SetParent(go.transform, false);
                go.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                var list = go.AddComponent<Scenes.Garden.AvatarListParentView>();
                // cellBase is a private field declared on the generic base TableViewController, so
                // SetField targets that type. This makes row the list's cell template.
                GameFixture.SetField(typeof(TableViewController<Scenes.Garden.AvatarListInfo>), list, "cellBase", row);
                // Two outfits: 101 is the default and current one, and 2011 is the one the test
                // picks.
                var avatars = new List<GardenAvatarVO> { new GardenAvatarVO { code = 101, default_flg = true }, new GardenAvatarVO { code = 2011 } };
                var unit = new GardenUnitVO { avatar = avatars[0], available_avatars = avatars };
                // As AvatarSelector.Show and OnSelect join it; the last row holds the second outfit.
                Func<Transform> show = () =>
                {
                    // Each call repeats the same Init and Show pair, which models closing and
                    // reopening the picker for one unit. Focus is passed as the callback.
                    list.Init(unit, avatars, 1, assets, list.Focus);
                    list.Show();
                    // Returns the outfit item inside the last row under Content, which holds the
                    // second outfit (2011).
                    return content.Cast<Transform>().Last().Find("AvatarSelectItem");
                };
                // Tapping that row's button sets selected on avatars[1].
                show().Find("_button").GetComponent<Button>().onClick.Invoke();
                Assert.True(avatars[1].selected);

                // The picker closed without deciding and opened again for the same unit.
                var slot = show();
                // Reopening must clear selected on every avatar and hide the row's focus frame. A
                // leftover pick from the closed picker would fail both checks.
                Assert.DoesNotContain(avatars, a => a.selected);
                Assert.False(slot.Find("_focusFrame").gameObject.activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(row);
                UnityEngine.Object.Destroy(assets.gameObject);
            }
        }

        [Fact]
        public void AUnitIdThatDoesNotExistReachesTheCallerAsAnError()
        {
            game.SignIn();

            // The server rejects id 999. Await surfaces that as a plain Exception carrying the
            // server's message, after the request was still recorded.
            var error = Assert.Throws<Exception>(() => GameFixture.Await(App.proxy.unit.GetUnitDetailIndex(999)));

            Assert.Equal("/api/units/999", game.server.LastRequest("/api/units/999").path);
            Assert.Equal("式姫が見つかりません。", error.Message);
        }

        [Fact]
        public void TheListSortsAndFiltersByTheConditionInfo()
        {
            game.SignIn();
            // The same six units from the fixture. The expected orders below are written against
            // their data.
            var units = GameFixture.Await(App.proxy.unit.Units()).units;
            var go = new GameObject("UnitList");
            var row = new GameObject("Row");
            try
            {
                // The grid and its row prefab, as the scene holds them.
                var content = new GameObject("Content");
                content.transform.SetParent(go.transform, false);
                go.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                // The row's private cells list is set empty, so the row prefab carries no cells of
                // its own.
                GameFixture.SetField(typeof(UnitListChildView), row.AddComponent<UnitListChildView>(), "cells", new List<UnitCellView>());
                var list = go.AddComponent<UnitListParentView>();
                GameFixture.SetField(typeof(TableViewController<UnitListInfo>), list, "cellBase", row);
                // Init receives all six units, the number 8, and null for its last argument.
                list.Init(units, 8, null);

                Func<UnitListConditionInfo, IEnumerable<int>> show = info =>
                {
                    // Show applies the condition with an empty int list. GetOrderedUnitVOs then
                    // gives the order after filtering and sorting.
                    list.Show(info, new List<int>());
                    return list.GetOrderedUnitVOs().Select(u => u.id);
                };

                // Level, then exp, then rarity, all descending; equal units by id ascending.
                Assert.Equal(new[] { 3, 2, 1, 5, 4, 6 }, show(new UnitListConditionInfo()));
                // Power ascending puts unit 6 first and unit 3 last, which is the reverse ends of
                // the default order.
                Assert.Equal(new[] { 6, 2, 4, 1, 5, 3 }, show(new UnitListConditionInfo { sortType = SortType.Power, orderType = OrderType.Asc }));

                var noRed = new UnitListConditionInfo();
                // Turning off attribute slot 0 drops units 1, 4 and 5, unit 1 being Red as checked
                // earlier. The rest keep the default order 3, 2, 6.
                noRed.attrTypes[0] = false;
                Assert.Equal(new[] { 3, 2, 6 }, show(noRed));

                var noSwordNoDebuff = new UnitListConditionInfo { sortType = SortType.Hp };
                noSwordNoDebuff.weaponTypes[0] = false;
                // Weapon slot 0 and icon slot 2 off leave units 3, 6 and 2, ordered by Hp.
                noSwordNoDebuff.iconTypes[2] = false;
                Assert.Equal(new[] { 3, 6, 2 }, show(noSwordNoDebuff));
                // Filtering and sorting leave the fetched list itself untouched, at six units.
                Assert.Equal(6, units.Count);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(row);
            }
        }

        [Fact]
        public void TheExpBarIsTheExpOverTheLevelsExpFromTheMaster()
        {
            game.SignIn();
            // Saved so the finally block can put back the masters that SetExpSlider is checked
            // against.
            var masters = App.core.unitExpMasterVOs;
            var vo = GameFixture.Await(App.proxy.unit.Units());
            var bar = new GameObject("ExpBar").AddComponent<Image>();
            try
            {
                App.core.unitExpMasterVOs = vo.unit_exp_masters;
                Func<int, float> fill = id =>
                {
                    var unit = vo.units.Single(u => u.id == id);
                    // SetExpSlider takes the unit's level, max level and exp, and the result is
                    // read back from fillAmount.
                    UnitUtil.SetExpSlider(bar, unit.level, unit.max_level, unit.exp);
                    return bar.fillAmount;
                };

                // Unit 1 has 30 exp toward 120 for its level, giving a fill of 0.25. Unit 4 has 10
                // toward 60, giving about 0.167.
                Assert.Equal(30f / 120f, fill(1));
                Assert.Equal(10f / 60f, fill(4));
                // At max level, or with no exp, the bar is empty.
                Assert.Equal(0f, fill(3));
                Assert.Equal(0f, fill(6));
            }
            finally
            {
                App.core.unitExpMasterVOs = masters;
                UnityEngine.Object.Destroy(bar.gameObject);
            }
        }

        [Fact]
        public void AnUpgradeWithNoConditionsHidesTheConditionGroupLeftByTheLastOne()
        {
            // UnitCustomView inits the dialog once, then shows it for each tapped upgrade.
            var go = GameFixture.Prefab(typeof(UnitCustomConditionDialogView));
            try
            {
                var dialog = go.GetComponent<UnitCustomConditionDialogView>();
                // Init gets null and runs once; Show then runs twice with no Init in between, as
                // the test's comment describes.
                dialog.Init(null);
                var assets = new Scenes.SceneAssets();
                var group = go.transform.Find("conditionGroup").gameObject;
                dialog.Show(new UnitCustomMasterVO { name = "a", conditions = new List<CustomConditionVO> { new CustomConditionVO { condition_name = "Lv10" } } }, assets);
                // An upgrade with one condition turns the condition group on.
                Assert.True(group.activeSelf);

                dialog.Show(new UnitCustomMasterVO { name = "b", conditions = new List<CustomConditionVO>() }, assets);
                // The second upgrade has an empty condition list. The group must go off even
                // though the previous Show left it on.
                Assert.False(group.activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
            }
        }

        [Fact]
        public void TheComposeItemFilterHidesAnAttributesItemsAndItsMarkTappedAgainBringsThemBack()
        {
            game.SignIn();
            var page = GameFixture.Await(App.proxy.unit.ShowCompose(1));
            // The items view and the list view live on one GameObject, so the list is found by
            // GetComponent on that object.
            var go = GameFixture.Prefab(typeof(UnitComposeItemsView), typeof(UnitComposeItemListParentView));
            var row = GameFixture.Prefab(typeof(Scenes.Item.ItemListChildView));
            // Saved because the filter keeps its conditions in App.core, and the taps below change
            // them.
            var saved = App.core.unitComposeItemListConditionInfo;
            try
            {
                var content = new GameObject("Content");
                content.transform.SetParent(go.transform, false);
                go.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                var list = go.GetComponent<UnitComposeItemListParentView>();
                GameFixture.SetField(typeof(TableViewController<Scenes.Item.ItemListInfo>), list, "cellBase", row);
                var cell = GameFixture.Prefab(typeof(Scenes.Item.ItemCellView), typeof(Scenes.Item.ItemIconAssets), typeof(Animator));
                cell.transform.SetParent(row.transform, false);
                // The row's private cells list holds the one item cell created above, so each row
                // shows at most one item.
                GameFixture.SetField(typeof(Scenes.Item.ItemListChildView), row.GetComponent<Scenes.Item.ItemListChildView>(), "cells", new List<Scenes.Item.ItemCellView> { cell.GetComponent<Scenes.Item.ItemCellView>() });
                for (var i = 0; i < 3; i++)
                {
                    // Each of the three attribute buttons gets a CheckOn image, which the filter
                    // toggles as the button's mark.
                    new GameObject("CheckOn").AddComponent<Image>().transform.SetParent(go.transform.Find("itemListFilterView/attrButtons" + i), false);
                }
                var rock = go.transform.Find("itemListFilterView/attrButtons0");
                var mark = rock.Find("CheckOn").gameObject;
                // Cleared so the view starts from no saved filter instead of one left by another
                // test.
                App.core.unitComposeItemListConditionInfo = null;
                // As UnitComposeView.Init and InitVO join it.
                var view = go.GetComponent<UnitComposeItemsView>();
                view.Init(page.unit, null, new Scenes.SceneAssets());
                view.SetItemVOs(page.compose_items);
                view.UpdateList();
                // Exactly one compose item is a UnitExpRock. That is the item attribute button 0
                // filters.
                var rockItem = page.compose_items.Single(i => i.item_type == ItemType.UnitExpRock);

                // The first tap hides the rock item and its mark; the second tap brings both back.
                rock.GetComponent<Button>().onClick.Invoke();
                Assert.False(list.IsDisplay(rockItem));
                Assert.False(mark.activeSelf);

                rock.GetComponent<Button>().onClick.Invoke();
                Assert.True(list.IsDisplay(rockItem));
                Assert.True(mark.activeSelf);
            }
            finally
            {
                App.core.unitComposeItemListConditionInfo = saved;
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(row);
            }
        }
    }
}
