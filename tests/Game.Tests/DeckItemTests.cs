/*
 * Tests for decks, auto organise, items and item dungeons, run in the shared "game" collection
 * against GameFixture's in-process server. Each test signs in and then either calls App.proxy and
 * checks both the reply and the request the server recorded (game.server.LastRequest), or builds
 * scene objects and fills their private fields with GameFixture.SetField. Tests that change what
 * the server stores for the user remove that state key from game.User.state in a finally block, so
 * later tests in the collection start from the seeded data again. UI tests save any App.core
 * condition info they touch, restore it afterwards and destroy every GameObject they created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Example;
using Scenes;
using Scenes.Deck;
using Scenes.Item;
using Scenes.Unit;
using Scenes.Weapon;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Decks and auto organise, items and item dungeons.</summary>
    [Collection("game")]
    public class DeckItemTests
    {
        /// <summary>
        /// The collection fixture that xUnit shares across the "game" collection; it holds the
        /// server, the signed-in User and the helpers used below.
        /// </summary>
        private readonly GameFixture game;

        /// <summary>
        /// xUnit supplies the same GameFixture instance to every test class in the collection.
        /// </summary>
        public DeckItemTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void ADeckIsChangedAndRenamedAndTheNextGetShowsIt()
        {
            game.SignIn();
            // GameFixture.Await blocks on the proxy call and returns its reply; deck 2 is the one
            // edited here, so deck 1 can later show that nothing else changed.
            var deck = GameFixture.Await(App.proxy.deck.Get()).decks.Single(d => d.id == 2);
            // The finally removes the "decks" state, so the rename and the new slots stay out of
            // the other tests.
            try
            {
                // As DeckScene saves on leaving: the name, then the slots in order, then the selection.
                var renamed = GameFixture.Await(App.proxy.deck.ChangeName(deck.id, "遊撃隊"));
                // LastRequest looks up the last recorded request by path, which shows that the
                // name went out in the "new_name" field.
                Assert.Equal("遊撃隊", (string)game.server.LastRequest("/api/decks/2/change_name").body["new_name"]);
                Assert.Equal("遊撃隊", renamed.deck.name);

                // The slots are copied from the deck as it was read, so any slot not replaced
                // below is sent back unchanged.
                var slots = deck.deck_units.Select(u => new UpdateDeckUnitVO(u.unit_id, u.sub_unit_id, u.weapon_id)).ToList();
                // Slot 0 gets unit 7, sub unit 8 and weapon 6; slot 7 is emptied with all three
                // ids at zero.
                slots[0] = new UpdateDeckUnitVO(7, 8, 6);
                slots[7] = new UpdateDeckUnitVO(0, 0, 0);
                var saved = GameFixture.Await(App.proxy.deck.Update(deck.id, slots));
                var sent = game.server.LastRequest("/api/decks/2/update").body["deck_units"].AsArray();
                // All eight slots are sent, including the one emptied to zeros.
                Assert.Equal(8, sent.Count);
                Assert.Equal(new[] { 7, 8, 6 }, new[] { (int)sent[0]["unit_id"], (int)sent[0]["sub_unit_id"], (int)sent[0]["weapon_id"] });
                Assert.Equal(7, saved.deck_units[0].unit_id);

                GameFixture.Await(App.proxy.deck.Select(deck.id));
                Assert.Equal("/api/decks/2/select", game.server.LastRequest("/api/decks/2/select").path);

                var next = GameFixture.Await(App.proxy.deck.Get());
                Assert.Equal(2, next.currentDeck.id);
                Assert.Equal("遊撃隊", next.currentDeck.name);
                // Eight slots give seven units here because the emptied eighth slot is left out,
                // and unit 7 is now first.
                Assert.Equal(new[] { 7, 10, 11, 1, 2, 3, 4 }, next.curDeckUnits.Select(u => u.id));
                Assert.Equal(8, next.currentDeck.deck_units[0].sub_unit_id);
                Assert.Equal(6, next.currentDeck.deck_units[0].weapon_id);
                // Renaming deck 2 leaves deck 1's name as it was.
                Assert.Equal("第一部隊", next.decks.Single(d => d.id == 1).name);

                // A unit the player doesn't hold is refused, and the deck stays as saved.
                slots[1] = new UpdateDeckUnitVO(99, 0, 0);
                // Await surfaces the server's refusal as an exception.
                Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.deck.Update(deck.id, slots)));
                // Slot 1 still holds unit 10, so the refused update left the deck saved at step 46
                // in place.
                Assert.Equal(10, GameFixture.Await(App.proxy.deck.Get()).currentDeck.deck_units[1].unit_id);
            }
            finally
            {
                // This resets the server's deck data for this user, so the later tests read the
                // seeded decks.
                game.User.state.Remove("decks");
            }
        }

        [Fact]
        public void AStaminaAndARaidPointItemAreUsedAndTheNextItemListShowsTheCounts()
        {
            game.SignIn();
            try
            {
                // This uses two of item 101, sending item_code and num; the reply carries the
                // updated item list and stamina.
                var stamina = GameFixture.Await(App.proxy.dungeon.UseStaminaItem(101, 2));
                var sent = game.server.LastRequest("/api/items/use_stamina_item").body;
                Assert.Equal(new[] { 101, 2 }, new[] { (int)sent["item_code"], (int)sent["num"] });
                Assert.Equal(1, stamina.items.Single(i => i.code == 101).num);
                // The stamina in the reply matches what the server now stores for the user.
                Assert.Equal((int)game.User.player["stamina"]["stamina"], stamina.stamina.stamina);

                var raidPoint = GameFixture.Await(App.proxy.dungeon.UseRPItem(102, 1));
                Assert.Equal(102, (int)game.server.LastRequest("/api/items/use_raid_point_item").body["item_code"]);
                // That reply's item list holds exactly two items, each with a count of one.
                Assert.Equal(new[] { 1, 1 }, raidPoint.items.Select(i => i.num));
                Assert.Equal((int)game.User.player["raid_point"]["raid_point"], raidPoint.raid_point.raid_point);

                // A fresh item list shows that the server kept the new counts; item 201 was not
                // used and stays at 10.
                var items = GameFixture.Await(App.proxy.item.GetItems()).items;
                Assert.Equal(1, items.Single(i => i.code == 101).num);
                Assert.Equal(1, items.Single(i => i.code == 102).num);
                Assert.Equal(10, items.Single(i => i.code == 201).num);
                // Only the two stamina-type items come back, with Ap first and then Rp.
                Assert.Equal(new[] { ItemType.Ap, ItemType.Rp }, GameFixture.Await(App.proxy.item.GetStaminaItems()).items.Select(i => i.item_type));
            }
            finally
            {
                // Removing "items" restores the seeded counts for later tests.
                game.User.state.Remove("items");
            }
        }

        [Fact]
        public void UsingAnItemThePlayerDoesNotHoldReachesTheCallerAsAnError()
        {
            game.SignIn();

            // The request is still sent for an item the player lacks; the server's error reaches
            // the caller as an exception.
            var error = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.dungeon.UseStaminaItem(999, 1)));

            Assert.Equal(999, (int)game.server.LastRequest("/api/items/use_stamina_item").body["item_code"]);
            // The exception's message is the server's error text, passed through as it is.
            Assert.Equal("アイテムが足りません。", error.Message);
        }

        [Fact]
        public void TheItemDungeonListLoads()
        {
            game.SignIn();
            // Exactly one held item is a dungeon item; the path checked below shows its code is
            // 301.
            var item = GameFixture.Await(App.proxy.item.GetItems()).items.Single(i => i.is_dungeon_item);

            var dungeons = GameFixture.Await(App.proxy.item.DungeonList(item.code));

            // The item code travels as a query parameter on a GET path, not in a body.
            Assert.Equal("/api/items/dungeon_list.json?item_code=301", game.server.LastRequest("/api/items/dungeon_list.json").path);
            Assert.Equal(new[] { 401, 402 }, dungeons.Select(d => d.code));
            Assert.Equal(DungeonVO.DungeonType.Main, dungeons[0].dungeon_type);
            Assert.Equal(AttrType.Green, dungeons[1].enemy_attribute_type);
            Assert.Equal(15, dungeons[1].stamina);

            // An item the server has no dungeon list for reaches the caller as an error.
            var error = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.item.DungeonList(999)));
            Assert.Equal("アイテムが見つかりません。", error.Message);
        }

        [Fact]
        public void TheConditionInfoHidesTheExpItemsOfEachAttributeTurnedOff()
        {
            game.SignIn();
            var items = GameFixture.Await(App.proxy.item.GetItems()).items;
            // The current condition info is saved so the finally can put it back, because this
            // test sets it to null.
            var condition = App.core.itemListConditionInfo;
            var go = new GameObject("ItemList");
            var row = new GameObject("Row");
            try
            {
                // The grid and its row prefab, as the scene holds them.
                var content = new GameObject("Content");
                content.transform.SetParent(go.transform, false);
                go.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                // The row prefab's child view needs a "cells" list before it can take cells; here
                // it starts empty.
                GameFixture.SetField(typeof(ItemListChildView), row.AddComponent<ItemListChildView>(), "cells", new List<ItemCellView>());
                // "cellBase" is declared on the generic TableViewController base, so that type is
                // named when setting it.
                GameFixture.SetField(typeof(TableViewController<ItemListInfo>), go.AddComponent<ItemListParentView>(), "cellBase", row);
                var view = go.AddComponent<ItemListView>();
                var parent = go.GetComponent<ItemListParentView>();
                // With no condition info, Init makes a new one; the steps below read it from
                // App.core, so it is not null after Init.
                App.core.itemListConditionInfo = null;

                // As ItemScene's consumables tab: all three attributes on at first.
                view.Init(new SceneAssets(), _ => { });
                view.SetItemVOs(items.Where(i => i.IsConsumeType()).ToList());
                view.UpdateList();
                // This filters the full item list through the parent view's display test, so items
                // outside the consumables tab never count as shown.
                Func<IEnumerable<int>> shown = () => items.Where(parent.IsDisplay).Select(i => i.code);
                // All six consumables are shown while every attribute is on.
                Assert.Equal(new[] { 101, 102, 201, 202, 203, 204 }, shown());

                // Attribute flags 0 and 2 are turned off directly in the shared condition info.
                App.core.itemListConditionInfo.attrTypes[0] = false;
                App.core.itemListConditionInfo.attrTypes[2] = false;
                // UpdateList has to run again for the changed flags to take effect.
                view.UpdateList();
                // Items 202 and 204 are hidden, while the stamina items 101 and 102 and the exp
                // items 201 and 203 stay.
                Assert.Equal(new[] { 101, 102, 201, 203 }, shown());
            }
            finally
            {
                // Restoring the saved info keeps this test's filter out of later item list tests.
                App.core.itemListConditionInfo = condition;
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(row);
            }
        }

        [Fact]
        public void TheDeckPowerAndTheAutoOrganiseChoiceOverSeveralUnits()
        {
            game.SignIn();
            var decks = GameFixture.Await(App.proxy.deck.Get());
            // A bare DeckScene on its own GameObject is enough as the scene that DeckView.Init
            // takes.
            var scene = new GameObject("Deck").AddComponent<DeckScene>();
            // GameFixture.Prefab builds the deck view together with the deck and unit icon assets
            // it reads.
            var go = GameFixture.Prefab(typeof(DeckView), typeof(DeckAssets), typeof(UnitIconAssets));
            try
            {
                var view = go.GetComponent<DeckView>();
                view.Init(decks, scene);
                var power = view.FindDeep<DeckPowerView>("topDeckPowerView");
                // The shown helper reads a named number view under the power view as the digit
                // string it displays.
                Func<string, string> shown = name => Shown(power.FindDeep<ComparedNumber>(name));

                // Deck 1: the main units' hp 8500, a tenth of the sub units' 1050 and 600, the weapons' 100 and 80.
                Assert.Equal("8845", shown("deckHp"));
                Assert.Equal("3540", shown("deckPower"));
                // The total is hp plus power: 8845 + 3540 = 12385.
                Assert.Equal("12385", shown("deckTotalPower"));

                var dialog = view.FindDeep<AutoOrganizeDialog>("autoOrganizeDialog");
                // The organise helper opens the dialog from the deck view, sets its toggles and
                // confirms. "hp" chooses hp order over power, "weapons" lets weapons be
                // reassigned, and "attrs2" puts blue first; main units are always on.
                Action<bool, bool, bool> organise = (hp, weapons, blue) =>
                {
                    view.FindDeep<Button>("autoOrganizeButton").onClick.Invoke();
                    dialog.FindDeep<Toggle>("hp").isOn = hp;
                    dialog.FindDeep<Toggle>("mainUnits").isOn = true;
                    dialog.FindDeep<Toggle>("weapons").isOn = weapons;
                    dialog.FindDeep<Toggle>("attrs2").isOn = blue;
                    dialog.FindDeep<Button>("decideButton").onClick.Invoke();
                };
                // These read the current deck each time they are called, so they reflect the
                // latest organise.
                Func<IEnumerable<int>> units = () => view.currentDeck.deck_units.Select(u => u.unit_id);
                Func<IEnumerable<int>> weaponIds = () => view.currentDeck.deck_units.Select(u => u.weapon_id);

                // By hp with blue first: the blue units, then the rest, each by hp; each slot takes the
                // best weapon of its unit's type, else the best left, until none is left.
                organise(true, true, true);
                Assert.Equal(new[] { 3, 8, 11, 4, 9, 1, 6, 5 }, units());
                // Eight slots but only six weapons, so the last two slots get weapon 0.
                Assert.Equal(new[] { 1, 3, 5, 4, 2, 6, 0, 0 }, weaponIds());
                Assert.Equal(11, view.currentDeck.deck_units[0].sub_unit_id);
                // The power view updates over frames, so frames are pumped until the total shows.
                // It is again hp plus power: 10015 + 3330 = 13345.
                Assert.True(Player.PumpUntil(() => shown("deckTotalPower") == "13345"));
                Assert.Equal("10015", shown("deckHp"));
                Assert.Equal("3330", shown("deckPower"));

                // By power with no attribute first, the weapons left as they are.
                organise(false, false, false);
                Assert.Equal(new[] { 7, 4, 10, 2, 5, 11, 6, 1 }, units());
                // With the weapons toggle off, the weapon ids are the same as after the previous
                // organise, even though the units moved.
                Assert.Equal(new[] { 1, 3, 5, 4, 2, 6, 0, 0 }, weaponIds());
                // Organising keeps the deck's name.
                Assert.Equal("第一部隊", view.currentDeck.name);
            }
            finally
            {
                // The finally destroys both objects, so no deck view or scene is left behind for
                // other tests.
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(scene.gameObject);
            }
        }

        [Fact]
        public void TheSubUnitButtonOfASlotWithAMainUnitOpensTheSubUnitPicker()
        {
            game.SignIn();
            var decks = GameFixture.Await(App.proxy.deck.Get());
            // The DeckScene prefab holds the unit pickers and sort dialogs; the deck view is a
            // separate prefab, wired in at the next steps.
            var go = GameFixture.Prefab(typeof(DeckScene));
            var deck = GameFixture.Prefab(typeof(DeckView), typeof(DeckAssets), typeof(UnitIconAssets));
            try
            {
                // The scene as its prefab holds it: the header under the screen area, the unit
                // pickers' lists with their scroll content and row, their sort dialogs with labels.
                var scene = go.GetComponent<DeckScene>();
                scene.deckView = deck.GetComponent<DeckView>();
                var screen = new GameObject("ScreenArea");
                screen.transform.SetParent(go.transform, false);
                var header = GameFixture.Prefab(typeof(SceneHeaderView));
                header.name = "SceneHeader";
                header.transform.SetParent(screen.transform, false);
                // Each unit list gets a Content object under a ScrollRect, and its "cellBase" row
                // gets a child view with an empty cells list, so the picker can fill rows.
                foreach (var list in go.GetComponentsInChildren<UnitListParentView>())
                {
                    var content = new GameObject("Content");
                    content.transform.SetParent(list.transform, false);
                    list.gameObject.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                    GameFixture.SetField(typeof(UnitListChildView), list.gameObject.FindDeep("cellBase").AddComponent<UnitListChildView>(), "cells", new List<UnitCellView>());
                }
                foreach (var sort in go.GetComponentsInChildren<UnitListSortDialogView>())
                {
                    // Each sort dialog gets ten placeholder sprites as its button labels.
                    GameFixture.SetField(typeof(UnitSortLabelAssets), sort.gameObject.AddComponent<UnitSortLabelAssets>(), "unitSortButtonLabels", Enumerable.Range(0, 10).Select(_ => new Sprite()).ToList());
                }
                scene.Init(decks);

                // The third slot holds 雫 and no sub unit; its sub unit button.
                deck.FindDeep("deckUnitCells2").FindDeep<Button>("subUnitButton").onClick.Invoke();
                // Opening the picker hides the deck view, which happens only after frames are
                // pumped.
                Assert.True(Player.PumpUntil(() => !deck.activeSelf));
                Assert.Equal("式姫を選択", header.FindDeep<Text>("pageTitle").text);
                // The sub unit picker lists the eleven units, five to a row.
                var picker = go.GetComponentInChildren<DeckSubUnitSelector>();
                // Eleven units at five to a row take three rows: 5 + 5 + 1.
                Assert.Equal(3, picker.gameObject.FindDeep("Content").GetComponentsInChildren<UnitListChildView>().Length);
            }
            finally
            {
                UnityEngine.Object.Destroy(deck);
                UnityEngine.Object.Destroy(go);
            }
        }

        [Fact]
        public void ASortChosenInTheDecksWeaponPickerIsKeptForTheDeckOnly()
        {
            game.SignIn();
            var decks = GameFixture.Await(App.proxy.deck.Get());
            var scene = new GameObject("Deck").AddComponent<DeckScene>();
            var go = GameFixture.Prefab(typeof(DeckWeaponSelector));
            var row = new GameObject("Row");
            // Both shared condition infos are saved together and restored together in the finally.
            var (deckEdit, combine) = (App.core.deckEditWeaponListConditionInfo, App.core.weaponCombineSourceListConditionInfo);
            try
            {
                // The picker as DeckScene holds it: the sort dialog carries its labels, the list its content and row.
                var selector = go.GetComponent<DeckWeaponSelector>();
                var sort = GameFixture.Prefab(typeof(WeaponListSortDialogView), typeof(WeaponSortLabelAssets));
                sort.transform.SetParent(go.transform, false);
                // The selector's sort dialog field is pointed at the dialog built above.
                GameFixture.SetField(typeof(DeckWeaponSelector), selector, "listSortDialogView", sort.GetComponent<WeaponListSortDialogView>());
                var list = go.FindDeep<WeaponListParentView>("weaponView");
                var content = new GameObject("Content");
                content.transform.SetParent(list.transform, false);
                list.gameObject.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                GameFixture.SetField(typeof(WeaponListChildView), row.AddComponent<WeaponListChildView>(), "cells", new List<WeaponCellView>());
                // The row is set as "cellBase" through the generic base type that declares it.
                GameFixture.SetField(typeof(TableViewController<WeaponListInfo>), list, "cellBase", row);
                foreach (var status in go.GetComponentsInChildren<WeaponStatus>())
                {
                    // Each weapon status gets an empty evolveBlanks list.
                    GameFixture.SetField(typeof(WeaponStatus), status, "evolveBlanks", new List<Image>());
                }
                var power = GameFixture.Prefab(typeof(DeckPowerView)).GetComponent<DeckPowerView>();
                power.transform.SetParent(scene.transform, false);
                power.Init(decks);
                // The selector is wired to the scene, the decks and the power view, with null as
                // its last argument.
                selector.Init(scene, decks, power, null);
                // The deck edit info starts null, while the combine info is a fresh one whose
                // default sort, as the last assert shows, is Level.
                App.core.deckEditWeaponListConditionInfo = null;
                App.core.weaponCombineSourceListConditionInfo = new WeaponListConditionInfo();

                // The first slot's weapon picker, its sort button, then "rarity" in the sort dialog.
                var slot = decks.currentDeck.deck_units[0];
                selector.Show(slot, decks.FindUnit(slot.unit_id), null, decks.currentDeck);
                go.FindDeep<Button>("sortButton").onClick.Invoke();
                // The rarity toggle is found by its name, which is "toggles" followed by the
                // enum's integer value.
                sort.FindDeep<Toggle>("toggles" + (int)Scenes.Weapon.SortType.Rarity).isOn = true;
                Assert.Equal(Scenes.Weapon.SortType.Rarity, App.core.deckEditWeaponListConditionInfo.sortType);
                // The combine list's info keeps its own Level sort, so the choice made here stays
                // with the deck edit list.
                Assert.Equal(Scenes.Weapon.SortType.Level, App.core.weaponCombineSourceListConditionInfo.sortType);
            }
            finally
            {
                (App.core.deckEditWeaponListConditionInfo, App.core.weaponCombineSourceListConditionInfo) = (deckEdit, combine);
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(row);
                UnityEngine.Object.Destroy(scene.gameObject);
            }
        }

        /// <summary>The digits a number view shows: its active digit images, by their sprites' names.</summary>
        private static string Shown(Component number)
        {
            // GetComponentsInChildren skips inactive objects by default, and images without a
            // sprite are dropped; the remaining sprite names are concatenated in hierarchy order.
            return string.Concat(number.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name));
        }
    }
}
