/*
 * Drives the dungeon selection screen. Static loaders fetch a solo, multi, region or dungeon
 * listing from the dungeon proxy and copy the player stats from the response. They then load the
 * Dungeon scene, where a coroutine downloads banner textures and sprite bundles before Init wires
 * up the views and fades in. A tap on a dungeon branches on required items, daily limits, AP or RP
 * shortage and solo versus multi play, and ends in the deck scene, support selection, a story, a
 * battle or a multi-player entry room. The instance keeps state across these steps: held items,
 * cached supports, the room or entry to join, and name lists that stop any sprite from being
 * requested twice.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Core;
using Core.VO;
using LitJson;
using Scenes.BattleResult;
using Scenes.Deck;
using Scenes.DungeonEntry;
using Scenes.Home;
using Scenes.Profile;
using Scenes.Story;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Shared.Modal;

namespace Scenes.Dungeon
{
    public class DungeonScene : BaseScene
    {
        [SerializeField] DungeonSelectView dungeonSelectView;
        [SerializeField] SupportSelectView supportSelectView;
        [SerializeField] DungeonDetailView dropItemView;
        [SerializeField] MultiEntrySelectView multiEntrySelectView;
        /// <summary>
        /// Shown in place of the normal flow when HasSufficientItem reports the player lacks the
        /// dungeon's required item.
        /// </summary>
        [SerializeField] DungeonTriggerItemView dungeonTriggerItemView;
        [SerializeField] Button roomSearchButton;
        [SerializeField] RoomSerachView roomSearchView;
        /// <summary>
        /// Skip ticket counter; hidden while the deck scene is open and shown again when the player
        /// backs out to the listing.
        /// </summary>
        [SerializeField] GameObject dungeonSkipGO;
        [SerializeField] Shared.Number dungeonSkipTicket;

        /// <summary>
        /// Sound source added lazily by the first Init. Later Inits on the same scene, such as
        /// after SwitchSoloMulti, reuse it. Cue 1 plays on a support long-tap and cue 2 when the
        /// drop list opens.
        /// </summary>
        [HideInInspector] public CriAtomSource cri { get; private set; }
        /// <summary>
        /// True while multi-player listings are shown. It controls the room search button, the menu
        /// button key, the help view type, and whether the deck scene's departure goes to an entry
        /// room or to the solo path.
        /// </summary>
        [HideInInspector] public bool multi_flg;
        /// <summary>
        /// Set by the owner and entry buttons. OnClickMultiDepatureButton creates a room when it is
        /// true and joins by dungeon code when it is false, unless a room number or entry id takes
        /// precedence.
        /// </summary>
        [HideInInspector] public bool owner_flg;
        /// <summary>
        /// Room id confirmed by the search view; empty means no room was searched.
        /// HideDeckSelectView resets it when the player backs out.
        /// </summary>
        [HideInInspector] public string roomNum = string.Empty;
        /// <summary>
        /// Non-zero only after InitWithEntryId. While set, departure joins this entry and backing
        /// out of the deck scene loads the chat scene.
        /// </summary>
        [HideInInspector] public int entryId;
        /// <summary>
        /// Copied from the listing in Init and passed to the deck scene; nothing else in this class
        /// changes it.
        /// </summary>
        private int dungeon_skip_ticket_num;
        /// <summary>
        /// Items from the listing response. Using an AP or RP item replaces this with the server's
        /// list, so later windows and HasSufficientItem see current counts.
        /// </summary>
        private List<ItemVO> items;
        /// <summary>
        /// Support candidates cache; null means ShowSelectSupportView must fetch them. It is
        /// cleared when leaving the deck scene, so another dungeon fetches its own list.
        /// </summary>
        private List<DungeonSupportVO> supports;

        /// <summary>
        /// Names already requested, one list per asset kind. Each Build*Names method returns only
        /// names missing from its list and appends them, so each sprite is requested at most once
        /// per scene instance.
        /// </summary>
        List<string> regionImageNames = new List<string>();
        List<string> itemIconNames = new List<string>();
        List<string> weaponIconNames = new List<string>();
        List<string> unitIconNames = new List<string>();
        List<string> titleIconNames = new List<string>();

        const string TitleDeckSelect = "デッキ選択";
        const string DescriptionDeckSelect = "デッキを選択してください";
        /// <summary>
        /// Title and description shown in the header when support selection opens.
        /// </summary>
        const string TitleSupportSelect = "援軍選択";
        const string DescriptionSupportSelect = "バトルに連れていく援軍を選択してください";

        #region Load

        /// <summary>
        /// Puts up a blocking modal and loading indicator, then fetches the multi index when
        /// multi_flg is set and the solo index otherwise. Player stats are copied before the scene
        /// switch so the header shows fresh values. Any failure goes to ShowError.
        /// </summary>
        public static void Load(bool multi_flg = false)
        {
            Core.App.layer.modal.ShowBlankModal();
            Core.App.layer.modal.ShowLoading(1.4f);

            if (multi_flg)
            {
                Core.App.proxy.dungeon.MultiDungeonIndex().Done(delegate (DungeonTabListVO vo)
                {
                    UpdatePlayerInfo(vo);
                    LoadWithVO(vo, multi_flg);

                }).Catch(ShowError);
            }
            else
            {
                Core.App.proxy.dungeon.SoloDungeonIndex().Done(delegate (DungeonTabListVO vo)
                {
                    UpdatePlayerInfo(vo);
                    LoadWithVO(vo, multi_flg);

                }).Catch(ShowError);
            }
        }

        /// <summary>
        /// Same flow as Load for one dungeon code, but uses the region response and the
        /// ShowDungeonsVO path, which takes the multi flag from the response.
        /// </summary>
        public static void LoadRegions(int dungeon_code)
        {
            Core.App.layer.modal.ShowBlankModal();
            Core.App.layer.modal.ShowLoading(1.4f);

            Core.App.proxy.dungeon.ShowRegions(dungeon_code).Done(delegate (ShowDungeonsVO vo)
            {
                UpdatePlayerInfo(vo);
                LoadWithVO(vo);

            }).Catch(ShowError);
        }

        /// <summary>
        /// Same as LoadRegions but calls ShowDungeons. It also serves as the first request of
        /// LoadDirectDungeon.
        /// </summary>
        public static void LoadDungeons(int dungeon_code)
        {
            Core.App.layer.modal.ShowBlankModal();
            Core.App.layer.modal.ShowLoading(1.4f);

            Core.App.proxy.dungeon.ShowDungeons(dungeon_code).Done(delegate (ShowDungeonsVO vo)
            {
                UpdatePlayerInfo(vo);
                LoadWithVO(vo);

            }).Catch(ShowError);
        }

        /// <summary>
        /// Replaces every open scene with the Dungeon scene. multi_flg is set on the new instance
        /// before LoadAssets, because Init reads it for the search button, help view and menu.
        /// </summary>
        public static void LoadWithVO(DungeonTabListVO vo, bool multi_flg = false)
        {
            LoadScene(SceneName.Dungeon, (baseScene) =>
            {
                var scene = baseScene as DungeonScene;
                scene.multi_flg = multi_flg;
                scene.LoadAssets(vo);
            }, SceneMode.RemoveAllScenes);
        }

        /// <summary>
        /// A dungeon_tab_code of 0 sends the player home instead. Otherwise the multi flag comes
        /// from the response, and onFinish, when given, runs in place of the default fade-in at the
        /// end of Init.
        /// </summary>
        public static void LoadWithVO(ShowDungeonsVO vo, Action<DungeonScene> onFinish = null)
        {
            if (vo.dungeon_tab_code == 0)
            {
                HomeScene.Load();
            }
            else
            {
                LoadScene(SceneName.Dungeon, (baseScene) =>
                {
                    var scene = baseScene as DungeonScene;
                    scene.multi_flg = vo.multi_flg;
                    scene.LoadAssets(vo, onFinish);
                }, SceneMode.RemoveAllScenes);
            }
        }

        public void LoadAssets(DungeonTabListVO vo)
        {
            StartCoroutine(LoadAssetsInternal(vo));
        }

        public void LoadAssets(ShowDungeonsVO vo, Action<DungeonScene> onFinish = null)
        {
            StartCoroutine(LoadAssetsInternal(vo, onFinish));
        }

        /// <summary>
        /// Downloads one banner per tab, waiting for each before starting the next. Only the
        /// success callback adds to the list, and failures go to ShowError. Region sprites load
        /// only when the first tab has region_flg set, which reads dungeon_tabs[0] and so needs at
        /// least one tab. AP and RP item icons load last, then Init builds the screen.
        /// </summary>
        public IEnumerator LoadAssetsInternal(DungeonTabListVO vo)
        {
            var textures = new List<Texture2D>();
            foreach (var dungeon_tab in vo.dungeon_tabs)
            {
                yield return Core.App.loader.GetTexture(dungeon_tab.bannar_path, (texture) =>
                {
                    textures.Add(texture);
                }, error =>
                {
                    ShowError(new System.Exception(error));
                });
            }

            var assetNames = vo.dungeon_tabs[0].region_flg ? BuildRegionImageNames(vo.regions) : new List<string>();
            yield return sceneAssets.Load(assetNames, typeof(Sprite));

            // Only AP and RP items get icons here, for the recovery windows opened on a shortage.
            var aprpItems = vo.items.Where(item => item.item_type == ItemType.Ap || item.item_type == ItemType.Rp).ToList();
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, BuildItemIconNames(aprpItems), typeof(Sprite));

            Init(vo, textures);
        }

        /// <summary>
        /// Like the tab list variant, but region sprites always load. The reward, required item,
        /// weapon and unit icons also load, because this response already carries the dungeons to
        /// show.
        /// </summary>
        public IEnumerator LoadAssetsInternal(ShowDungeonsVO vo, Action<DungeonScene> onFinish = null)
        {
            var textures = new List<Texture2D>();
            foreach (var dungeon_tab in vo.dungeon_tabs)
            {
                yield return Core.App.loader.GetTexture(dungeon_tab.bannar_path, (texture) =>
                {
                    textures.Add(texture);
                }, error =>
                {
                    ShowError(new System.Exception(error));
                });
            }

            yield return sceneAssets.Load(BuildRegionImageNames(vo.regions), typeof(Sprite));
            yield return LoadIcons(BuildItemIconNames(vo.dungeons), BuildWeaponIconNames(vo.dungeons), BuildUnitIconNames(vo.dungeons));

            var aprpItems = vo.items.Where(item => item.item_type == ItemType.Ap || item.item_type == ItemType.Rp).ToList();
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, BuildItemIconNames(aprpItems), typeof(Sprite));

            Init(vo, textures, onFinish);
        }

        /// <summary>
        /// Loads each non-null list from its own bundle in a fixed order: items, weapons, unit
        /// faces. It then calls onFinish if one was given. Passing null skips a kind, as
        /// ShowDropItemListView does for units.
        /// </summary>
        public IEnumerator LoadIcons(List<string> itemIconNames, List<string> weaponIconNames, List<string> unitIconNames, Action onFinish = null)
        {
            if (itemIconNames != null)
            {
                yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, itemIconNames, typeof(Sprite));
            }

            if (weaponIconNames != null)
            {
                yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.weapon_icon, weaponIconNames, typeof(Sprite));
            }

            if (unitIconNames != null)
            {
                yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_face_icon, unitIconNames, typeof(Sprite));
            }

            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// Loads face and title icons for the support candidates. onFinish is called without a null
        /// check, so callers must pass one.
        /// </summary>
        public IEnumerator LoadAssetsForSupports(List<string> unitIconNames, List<string> titleIconNames, Action onFinish)
        {
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_face_icon, unitIconNames, typeof(Sprite));

            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.title_icon, titleIconNames, typeof(Sprite));

            onFinish();
        }

        /// <summary>
        /// Runs once assets are loaded. It hides every subview, keeps the items, initialises the
        /// listing and search view, and shows the skip ticket count. On the first visit to the solo
        /// or multi screen the help view appears first, and the fade-in starts only when it closes.
        /// </summary>
        public void Init(DungeonTabListVO vo, List<Texture2D> textures)
        {
            SetCommonCamera();

            if (cri == null)
            {
                cri = gameObject.AddComponent<CriAtomSource>();
                cri.cueSheet = "se_system";
                cri.playOnStart = false;
                cri.loop = false;
            }

            supportSelectView.Hide();
            dropItemView.Hide();
            multiEntrySelectView.Hide();
            dungeonTriggerItemView.Hide();
            roomSearchView.Hide();

            items = vo.items;
            dungeonSelectView.Init(vo, textures);
            roomSearchView.Init(OnClickSearchButton);
            roomSearchButton.SetListener(roomSearchView.Show);
            // The search button exists only for multi play. SetAsLastSibling keeps it drawn above
            // the listing it shares a parent with.
            roomSearchButton.SetActive(multi_flg);
            roomSearchButton.transform.SetAsLastSibling();

            dungeon_skip_ticket_num = vo.dungeon_skip_ticket.num;
            dungeonSkipGO.SetActive(true);
            dungeonSkipTicket.SetNum(dungeon_skip_ticket_num);

            var st = multi_flg ? AppConst.SceneType.MultiDungeon : AppConst.SceneType.SoloDungeon;
            if (!App.core.player.HasVisited(st))
            {
                App.layer.tutorial.ShowHelpView(st, () =>
                {
                    StartCoroutine(FadeIn());
                });
            }
            else
            {
                StartCoroutine(FadeIn());
            }
        }

        /// <summary>
        /// Same setup as the tab list Init, except the subviews are not hidden first. When onFinish
        /// is given it is called instead of FadeIn, even after the help view, so the caller takes
        /// over the fade. LoadDirectDungeon relies on this to open the deck scene directly.
        /// </summary>
        public void Init(ShowDungeonsVO vo, List<Texture2D> textures, Action<DungeonScene> onFinish = null)
        {
            SetCommonCamera();

            if (cri == null)
            {
                cri = gameObject.AddComponent<CriAtomSource>();
                cri.cueSheet = "se_system";
                cri.playOnStart = false;
                cri.loop = false;
            }

            items = vo.items;
            dungeonSelectView.Init(vo, textures);
            roomSearchView.Init(OnClickSearchButton);
            roomSearchButton.SetListener(roomSearchView.Show);
            roomSearchButton.SetActive(multi_flg);
            roomSearchButton.transform.SetAsLastSibling();

            dungeon_skip_ticket_num = vo.dungeon_skip_ticket.num;
            dungeonSkipGO.SetActive(true);
            dungeonSkipTicket.SetNum(dungeon_skip_ticket_num);

            var st = multi_flg ? AppConst.SceneType.MultiDungeon : AppConst.SceneType.SoloDungeon;
            if (!App.core.player.HasVisited(st))
            {
                App.layer.tutorial.ShowHelpView(st, () =>
                {
                    if (onFinish != null)
                    {
                        onFinish(this);
                    }
                    else
                    {
                        StartCoroutine(FadeIn());
                    }
                });
            }
            else if (onFinish != null)
            {
                onFinish(this);
            }
            else
            {
                StartCoroutine(FadeIn());
            }
        }

        /// <summary>
        /// Swaps listings on the current scene without reloading it. isOn true fetches the solo
        /// index and sets multi_flg false; isOn false fetches the multi index and sets it true. The
        /// flag is set before LoadAssets because Init reads it.
        /// </summary>
        public void SwitchSoloMulti(bool isOn)
        {
            Core.App.layer.modal.ShowBlankModal();

            if (isOn)
            {
                Core.App.proxy.dungeon.SoloDungeonIndex().Done(delegate (DungeonTabListVO vo)
                {
                    multi_flg = !isOn;
                    LoadAssets(vo);
                    Core.App.layer.modal.HideBlankModal();
                }).Catch(ShowError);
            }
            else
            {
                Core.App.proxy.dungeon.MultiDungeonIndex().Done(delegate (DungeonTabListVO vo)
                {
                    multi_flg = !isOn;
                    LoadAssets(vo);
                    Core.App.layer.modal.HideBlankModal();
                }).Catch(ShowError);
            }
        }

        /// <summary>
        /// roomNum is stored and the deck scene opened only after the server confirms the room
        /// exists. OnClickMultiDepatureButton then joins this room ahead of every other choice.
        /// </summary>
        private void OnClickSearchButton(string roomId)
        {
            roomSearchView.Hide();

            Core.App.layer.modal.ShowBlankModal();

            Core.App.proxy.dungeonEntry.CheckRoomExists(roomId).Done(delegate (BaseVO vo)
            {
                this.roomNum = roomId;
                ShowDeckSelectView();
                Core.App.layer.modal.HideBlankModal();
            }).Catch(ShowError);
        }

        /// <summary>
        /// The blank modal stays up until the region sprites finish loading, so onFinish only runs
        /// once their images are available.
        /// </summary>
        public void GetRegionList(DungeonTabVO tab, Action<RegionListVO> onFinish)
        {
            Core.App.layer.modal.ShowBlankModal();

            Core.App.proxy.dungeon.RegionList(tab.code).Done(delegate (RegionListVO vo)
            {
                StartCoroutine(sceneAssets.LoadAsync(BuildRegionImageNames(vo.regions), typeof(Sprite), delegate (SceneAssets _)
                {
                    onFinish(vo);
                    Core.App.layer.modal.HideBlankModal();
                }));
            }).Catch(ShowError);
        }

        /// <summary>
        /// Fetches the tab's dungeons, loads only icons not yet requested, and then calls onFinish
        /// and removes the modal.
        /// </summary>
        public void GetDungeonList(DungeonTabVO tab, Action<DungeonListVO> onFinish)
        {
            Core.App.layer.modal.ShowBlankModal();

            Core.App.proxy.dungeon.DungeonList(tab.code).Done(delegate (DungeonListVO vo)
            {
                StartCoroutine(LoadIcons(BuildItemIconNames(vo.dungeons), BuildWeaponIconNames(vo.dungeons), BuildUnitIconNames(vo.dungeons), delegate ()
                {
                    onFinish(vo);
                    Core.App.layer.modal.HideBlankModal();
                }));
            }).Catch(ShowError);
        }

        /// <summary>
        /// Region variant. The request takes the tab code from dungeonSelectView together with the
        /// region's code.
        /// </summary>
        public void GetDungeonList(DungeonTabVO tab, RegionVO region, Action<DungeonListVO> onFinish)
        {
            Core.App.layer.modal.ShowBlankModal();

            Core.App.proxy.dungeon.DungeonList(dungeonSelectView.dungeonTab.code, region.code).Done(delegate (DungeonListVO vo)
            {
                StartCoroutine(LoadIcons(BuildItemIconNames(vo.dungeons), BuildWeaponIconNames(vo.dungeons), BuildUnitIconNames(vo.dungeons), delegate ()
                {
                    onFinish(vo);
                    Core.App.layer.modal.HideBlankModal();
                }));
            }).Catch(ShowError);
        }

        #endregion

        #region Click

        /// <summary>
        /// Entry point for a dungeon tap. Checks run in order: required item; then multi mode,
        /// which offers owner or entry; then for solo battles the daily limit and AP; and for
        /// non-battle dungeons a direct story start.
        /// </summary>
        public void OnClickDungeonCell(DungeonVO dungeon)
        {
            if (!HasSufficientItem(dungeon))
            {
                dungeonTriggerItemView.Init(dungeon, items, sceneAssets);
                dungeonTriggerItemView.Show();
                return;
            }
            if (multi_flg)
            {
                multiEntrySelectView.Init(
                    dungeon,
                    this.OnClickOwnerButton,
                    this.OnClickEntryButton,
                    sceneAssets
                );
                multiEntrySelectView.Show();
            }
            else
            {
                if (dungeon.battle_flg)
                {
					// A daily_limit of 0 means no limit. Example: with a limit of 3 and 3 entries
					// today the error shows and the tap stops; with 2 entries it continues.
					if(dungeon.daily_limit > 0 && dungeon.daily_limit <= dungeon.daily_enter_num) {
						ShowError(new System.Exception("本日の挑戦回数上限に達しました。\n回数は0時にリセットされます。"));
						return;
					}

                    // Not enough AP opens the AP recovery window with the AP items. Picking one
                    // goes through OnClickUseItemCell, which only restores AP, so the player must
                    // tap the dungeon again afterwards.
                    if (App.core.player.stamina.stamina < dungeon.stamina)
                    {
                        App.layer.modal.OpenApRpItemWindow(
                            ItemType.Ap,
                            items.Where(item => item.item_type == ItemType.Ap).ToList(),
                            dungeon,
                            sceneAssets,
                            (w) =>
                            {
                                OnClickUseItemCell(w.rewardVO, ItemType.Ap, w.useNum, w.val);
                                w.Close();
                            },
                            (w) =>
                            {
                                w.Close();
                            }
                        );
                    }
                    else
                    {
                        ShowDeckSelectView();
                    }
                }
                else
                {
                    // Non-battle dungeon. The start request already returns the result; it is
                    // applied to the player now and shown after the story through LoadNextScene.
                    Core.App.layer.modal.ShowBlankModal();
                    Core.App.layer.modal.ShowLoading(1.4f);
                    Core.App.layer.header.Hide();

                    Core.App.proxy.dungeon.StartStoryDungeon(dungeon.code).Done(delegate (BattleResultVO vo)
                    {
                        UpdatePlayerInfo(vo);

                        Core.App.layer.modal.HideLoading();
                        Core.App.layer.modal.HideBlankModal();
                        HideTitle();
                        supportSelectView.Hide();

                        StoryScene.Load(dungeon.before_story_code, () =>
                        {
                            vo.LoadNextScene();
                        }, SceneMode.RemoveCurrent, false, vo.clear_reward);

                    }).Catch(ShowError);
                }
            }
        }

        /// <summary>
        /// Marks the player as room creator, then compares raid points with the dungeon's RP cost.
        /// With enough RP the deck scene opens; otherwise the RP recovery window does.
        /// </summary>
        public void OnClickOwnerButton(DungeonVO dungeon)
        {
            multiEntrySelectView.Hide();
            owner_flg = true;

            if (App.core.player.raid_point.raid_point < dungeon.rp)
            {
                App.layer.modal.OpenApRpItemWindow(
                    ItemType.Rp,
                    items.Where(item => item.item_type == ItemType.Rp).ToList(), dungeon,
                    sceneAssets,
                    (w) =>
                    {
                        OnClickUseItemCell(w.rewardVO, ItemType.Rp, w.useNum, w.val);
                        w.Close();
                    }
                    ,
                    (w) =>
                    {
                        w.Close();
                    }
                );
            }
            else
            {
                ShowDeckSelectView();
            }
        }

        /// <summary>
        /// Same as OnClickOwnerButton but clears owner_flg, so departure joins an existing room by
        /// dungeon code.
        /// </summary>
        public void OnClickEntryButton(DungeonVO dungeon)
        {
            multiEntrySelectView.Hide();
            owner_flg = false;

            if (App.core.player.raid_point.raid_point < dungeon.rp)
            {
                App.layer.modal.OpenApRpItemWindow(
                    ItemType.Rp,
                    items.Where(item => item.item_type == ItemType.Rp).ToList(),
                    dungeon,
                    sceneAssets,
                    (w) =>
                    {
                        OnClickUseItemCell(w.rewardVO, ItemType.Rp, w.useNum, w.val);
                        w.Close();
                    }
                    ,
                    (w) =>
                    {
                        w.Close();
                    }
                );
            }
            else
            {
                ShowDeckSelectView();
            }
        }

        /// <summary>
        /// Only clears owner_flg; no view is closed here.
        /// </summary>
        public void OnClickxButton()
        {
            owner_flg = false;
        }

        /// <summary>
        /// Clears the current dungeon without a battle, using the chosen deck and exactly one skip.
        /// AP is checked first, as for a normal battle, and on success the result scene shows the
        /// outcome.
        /// </summary>
        public void OnClickDelegateButton(int selectedDeckId)
        {
            var skip_number = 1;
            if (App.core.player.stamina.stamina < dungeonSelectView.dungeon.stamina)
            {
                App.layer.modal.OpenApRpItemWindow(
                    ItemType.Ap,
                    items.Where(item => item.item_type == ItemType.Ap).ToList(),
                    dungeonSelectView.dungeon,
                    sceneAssets,
                    (w) =>
                    {
                        OnClickUseItemCell(w.rewardVO, ItemType.Ap, w.useNum, w.val);
                        w.Close();
                    },
                    (w) =>
                    {
                        w.Close();
                    }
                );
            }
            else
            {
                Core.App.layer.modal.ShowBlankModal();
                Core.App.proxy.dungeon.DelegateClear(dungeonSelectView.dungeon.code, selectedDeckId, skip_number).Done(delegate (BattleResultVO vo)
                {
                    BattleResultScene.LoadWithVO(vo);
                }).Catch(ShowError);
            }
        }

        /// <summary>
        /// The deck id is not used; this goes straight to support selection for the current
        /// dungeon.
        /// </summary>
        public void OnClickDeckSelectButton(int selectedDeckId)
        {
            ShowSelectSupportView(dungeonSelectView.dungeon);
        }

        /// <summary>
        /// Opens the deck scene for dungeonSelectView.dungeon. The second argument is true only for
        /// solo dungeons with NPC slots. In the departure callback, multi mode goes to the entry
        /// room; solo dungeons with no NPC slots depart at once with empty support and NPC lists,
        /// and the rest go to support selection. HideDeckSelectView is passed as the back action.
        /// </summary>
        private void ShowDeckSelectView()
        {
            dungeonSkipGO.SetActive(false);
            DeckScene.Load(
                true,
                !multi_flg && dungeonSelectView.dungeon.npc_num != 0,
                HideDungeonSelectView,
                () =>
                {
                    if (multi_flg)
                    {
                        OnClickMultiDepatureButton();
                    }
                    else
                    {
                        if (dungeonSelectView.dungeon.npc_num == 0) { OnClickSoloDepartureButton(new List<int>(), new List<int>()); }
                        else { ShowSelectSupportView(dungeonSelectView.dungeon); }
                    }
                },
                HideDeckSelectView,
                dungeon_skip_ticket_num,
                dungeonSelectView.dungeon.show_skip_flg,
                dungeonSelectView.dungeon.can_skip_flg,
                OnClickDelegateButton
            );
        }

        /// <summary>
        /// Clears the listing, search button, title and header, leaving the screen to the deck
        /// scene.
        /// </summary>
        private void HideDungeonSelectView()
        {
            dungeonSelectView.Hide();
            roomSearchButton.SetActive(false);
            HideTitle();
            Core.App.layer.header.Show(false, false, false, false);
        }

        /// <summary>
        /// Back action from the deck scene. A scene opened by entry id goes to chat instead.
        /// Otherwise the listing is restored, and the cached supports and searched room are dropped
        /// so the next dungeon starts fresh.
        /// </summary>
        private void HideDeckSelectView()
        {
            if (entryId != 0)
            {
                Scenes.Chat.ChatScene.Load();
                return;
            }
            Core.App.layer.menu.ShowMenuButton(multi_flg ? "MultiDungeon" : "SoloDungeon");
            dungeonSkipGO.SetActive(true);
            supports = null;
            roomNum = string.Empty;
            dungeonSelectView.ShowDungeonList();
            roomSearchButton.SetActive(multi_flg);
            Core.App.layer.header.Show(true, true, false, false);
        }

        /// <summary>
        /// Fetches supports only when the cache is null, and loads their face and title icons
        /// before filling the view. Later calls reuse the cache until HideDeckSelectView clears it.
        /// The title's back action returns to the deck scene.
        /// </summary>
        public void ShowSelectSupportView(DungeonVO dungeon)
        {
            Core.App.layer.menu.ShowMenuButton(multi_flg ? "MultiDungeon" : "SoloDungeon");
            if (supports == null)
            {
                Core.App.layer.modal.ShowBlankModal();
                Core.App.proxy.dungeon.Supports(dungeonSelectView.dungeon.code).Done(delegate (DungeonSupportsVO vo)
                {
                    this.supports = vo.supports;
                    StartCoroutine(LoadAssetsForSupports(BuildUnitIconNames(supports), BuildTitleIconNames(supports), delegate ()
                    {
                        supportSelectView.Init(supports, sceneAssets, dungeon, OnLongTapSupportCell);
                        ShowTitle(TitleSupportSelect, DescriptionSupportSelect, HideSelectSupportView);
                        supportSelectView.Show();
                        Core.App.layer.modal.HideBlankModal();
                    }));
                }).Catch(ShowError);
            }
            else
            {
                supportSelectView.Init(supports, sceneAssets, dungeon, OnLongTapSupportCell);
                ShowTitle(TitleSupportSelect, DescriptionSupportSelect, HideSelectSupportView);
                supportSelectView.Show();
            }
        }

        /// <summary>
        /// Backing out of support selection reopens the deck scene rather than the listing.
        /// </summary>
        public void HideSelectSupportView()
        {
            supportSelectView.Hide();
            ShowDeckSelectView();
        }

        /// <summary>
        /// Plays a sound, fetches the dungeon's drops and loads only item and weapon icons before
        /// showing the drop list. Units are skipped by passing null.
        /// </summary>
        public void ShowDropItemListView(DungeonVO dungeon)
        {
            Core.App.layer.modal.ShowBlankModal();

            cri.Play(2);
            Core.App.proxy.dungeon.DungeonDetail(dungeon.code).Done(delegate (DungeonDetailVO vo)
            {
                StartCoroutine(LoadIcons(BuildItemIconNames(vo), BuildWeaponIconNames(vo), null, delegate ()
                {
                    dropItemView.Init(vo, sceneAssets);
                    dropItemView.Show();

                    Core.App.layer.modal.HideBlankModal();
                }));
            }).Catch(ShowError);
        }

        /// <summary>
        /// Starts the solo battle with the chosen supports and NPC codes. When the dungeon has a
        /// preceding story, it plays first as an additional scene and the battle starts from its
        /// completion callback.
        /// </summary>
        public void OnClickSoloDepartureButton(List<int> selectedSupportIds, List<int> selectedNpcCodes)
        {
            if (dungeonSelectView.dungeon.before_story_code != 0)
            {
                supportSelectView.Hide();
                HideTitle();
                StoryScene.Load(dungeonSelectView.dungeon.before_story_code, () =>
                {
                    Scenes.Battle.BattleScene.LoadAndStartBatle(dungeonSelectView.dungeon.code, selectedSupportIds, selectedNpcCodes);
                }, SceneMode.Additional, true, null);
            }
            else
            {
                Scenes.Battle.BattleScene.LoadAndStartBatle(dungeonSelectView.dungeon.code, selectedSupportIds, selectedNpcCodes);
            }
        }

        /// <summary>
        /// Picks how to enter the multi-player room, in priority order: searched room number, entry
        /// id, create as owner, else join by dungeon code. Example: with roomNum set, owner_flg and
        /// entryId are ignored.
        /// </summary>
        public void OnClickMultiDepatureButton()
        {
            if (roomNum != string.Empty)
            {
                DungeonEntryScene.LoadWithJoinRoom(roomNum);
            }
            else if (entryId != 0)
            {
                DungeonEntryScene.LoadWithJoinRoom(entryId);
            }
            else if (owner_flg)
            {
                DungeonEntryScene.LoadWithCreate(dungeonSelectView.dungeon);
            }
            else
            {
                DungeonEntryScene.LoadWithJoin(dungeonSelectView.dungeon.code);
            }
        }

        /// <summary>
        /// Builds the confirmation dialog for spending num of the chosen item or charge points to
        /// restore value AP or RP. UseItem runs only after Yes, and only once the window has
        /// finished closing.
        /// </summary>
        private void OnClickUseItemCell(RewardVO vo, ItemType itemType, int num, int value)
        {
            var vos = ConvertToConsumeVOs(vo, num);

            ResourceConsumeWindow.Config config = new ResourceConsumeWindow.Config();
            // Placeholders in order: item name, count used, AP or RP, amount restored.
            config.mainStr = string.Format("{0}を{1}個使用し、{2}を{3}回復しますか？", vo.name, num, itemType == ItemType.Ap ? "AP" : "RP", value);
            config.vos = vos;
            config.sceneAssets = sceneAssets;
            config.reward = null;
            config.onYesClick = (window) => {
                window.Close(() =>
                {
                    UseItem(vo, itemType, num);
                });
            };
            config.onNoClick = (window) =>
            {
                window.Close();
            };

            App.layer.modal.OpenResourceConsumeWindow(config);
        }

        /// <summary>
        /// Charge point purchases show the player's free charge points as the amount held; items
        /// show the reward's own count. Any other content type gives an empty list.
        /// </summary>
        private List<ResourceConsumeVO> ConvertToConsumeVOs(RewardVO vo, int num)
        {
            List<ResourceConsumeVO> result = new List<ResourceConsumeVO>();
            switch (vo.content_type)
            {
                case RewardType.ChargePoint:
                    result.Add(ResourceConsumeVO.Build(vo, num, App.core.player.charge_point.free_point, false));
                    break;
                case RewardType.Item:
                    result.Add(ResourceConsumeVO.Build(vo, num, vo.num, false));
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Sends one of four requests by resource (AP or RP) and payment (charge points or item). A
        /// content type outside these does nothing. Each success writes the server's values into
        /// the player and redraws the header.
        /// </summary>
        private void UseItem(RewardVO rewardVO, ItemType itemType, int num)
        {
            switch (itemType)
            {
                case ItemType.Ap:
                    switch (rewardVO.content_type)
                    {
                        case RewardType.ChargePoint:
                            App.layer.modal.ShowBlankModal();
                            App.proxy.dungeon.BuyStamina(num).Done(delegate (ApRpResVO vo)
                            {
                                // Taken before charge_point is overwritten below. Example: 500
                                // points before and 450 in the response tracks 50 spent.
                                var chargePointDelta = App.core.player.charge_point.Point - vo.charge_point.Point;
                                AppsFlyerManager.trackSpentingPower(AppsFlyerManager.SpentPowerType.Ap, chargePointDelta);
                                App.core.player.stamina = vo.stamina;
                                App.core.player.charge_point = vo.charge_point;
                                App.layer.header.Show(true, true, false, false);
                                App.layer.modal.HideBlankModal();
                            }).Catch(ShowError);
                            break;

                        case RewardType.Item:
                            App.layer.modal.ShowBlankModal();
                            App.proxy.dungeon.UseStaminaItem(rewardVO.code, num).Done(delegate (ApRpResVO vo)
                            {
                                App.core.player.stamina = vo.stamina;
                                // Item use returns the updated item list, which replaces items so
                                // later windows show what remains.
                                items = vo.items;
                                App.layer.header.Show(true, true, false, false);
                                App.layer.modal.HideBlankModal();
                            }).Catch(ShowError);
                            break;
                    }
                    break;

                case ItemType.Rp:
                    switch (rewardVO.content_type)
                    {
                        case RewardType.ChargePoint:
                            App.layer.modal.ShowBlankModal();
                            App.proxy.dungeon.BuyRP(num).Done(delegate (ApRpResVO vo)
                            {
                                // Same ordering as for AP: the spent amount is measured before the
                                // new charge points replace the old.
                                var chargePointDelta = App.core.player.charge_point.Point - vo.charge_point.Point;
                                AppsFlyerManager.trackSpentingPower(AppsFlyerManager.SpentPowerType.Rp, chargePointDelta);
                                App.core.player.raid_point = vo.raid_point;
                                App.core.player.charge_point = vo.charge_point;
                                App.layer.header.Show(true, true, false, false);
                                App.layer.modal.HideBlankModal();
                            }).Catch(ShowError);
                            break;

                        case RewardType.Item:
                            App.layer.modal.ShowBlankModal();
                            App.proxy.dungeon.UseRPItem(rewardVO.code, num).Done(delegate (ApRpResVO vo)
                            {
                                App.core.player.raid_point = vo.raid_point;
                                items = vo.items;
                                App.layer.header.Show(true, true, false, false);
                                App.layer.modal.HideBlankModal();
                            }).Catch(ShowError);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the support player's profile on top of this scene. Its close callback unloads only
        /// the profile scene.
        /// </summary>
        private void OnLongTapSupportCell(DungeonSupportVO support)
        {
            Core.App.layer.modal.ShowLoading(0f);
            cri.Play(1);
            ProfileScene.Load(
                support.player_id,
                () =>
                {
                    StartCoroutine(BaseScene.Unload(SceneName.Profile));
                },
                SceneMode.Additional
            );
        }

        #endregion

        /// <summary>
        /// Shows the tab's name and description as the title, with the caller's back action.
        /// </summary>
        public void SetHeader(DungeonTabVO tab, UnityAction onClickBackButton)
        {
            ShowTitle(tab.name, tab.description, onClickBackButton);
        }

        /// <summary>
        /// Confirms the entry's room exists before switching scenes. On failure the error shows and
        /// the current scene stays.
        /// </summary>
        public static void LoadWithEntryId(int entry_id)
        {
            Core.App.layer.modal.ShowBlankModal();

            Core.App.proxy.dungeonEntry.CheckRoomExists(entry_id).Done(delegate (BaseVO _)
            {
                LoadScene(SceneName.Dungeon, (baseScene) =>
                {
                    var scene = baseScene as DungeonScene;
                    scene.InitWithEntryId(entry_id);
                }, SceneMode.RemoveAllScenes);
            }).Catch(ShowError);
        }

        /// <summary>
        /// Enters multi mode straight at the deck scene with no listing. The non-zero entryId makes
        /// departure join this entry and makes backing out load chat.
        /// </summary>
        public void InitWithEntryId(int entryId)
        {
            this.entryId = entryId;
            this.multi_flg = true;
            ShowDeckSelectView();
        }

        /// <summary>
        /// Gathers thumbnail and full image paths, drops duplicates and names already requested,
        /// records the rest and returns them. Example: paths [a, b, a] with a already recorded
        /// returns [b], and a repeat call returns an empty list.
        /// </summary>
        public List<string> BuildRegionImageNames(List<RegionVO> regions)
        {
            var names = regions.Select(region => region.thumb_path)
                .Concat(regions.Select(region => region.image_path))
                .Distinct()
                .Except(regionImageNames)
                .ToList();

            regionImageNames.AddRange(names);
            return names;
        }

        /// <summary>
        /// Icons for the given items, minus those already requested.
        /// </summary>
        public List<string> BuildItemIconNames(List<ItemVO> items)
        {
            var names = items.Select(item => item.icon_path)
                .Distinct()
                .Except(itemIconNames)
                .ToList();

            itemIconNames.AddRange(names);
            return names;
        }

        /// <summary>
        /// Icons for item rewards, plus required items whose code is not 0; code 0 means the
        /// dungeon needs no item.
        /// </summary>
        public List<string> BuildItemIconNames(List<DungeonVO> dungeons)
        {
            var names1 = dungeons.Where(d => d.reward.content_type == RewardType.Item)
                                 .Select(d => d.reward.icon_path);
            var names2 = dungeons.Where(d => d.require_item.code != 0)
                                 .Select((d) => d.require_item.icon_path);

            var names = names1.Concat(names2).Distinct().Except(itemIconNames).ToList();

            itemIconNames.AddRange(names);
            return names;
        }

        /// <summary>
        /// Only item drops; weapon drops go through the weapon variant.
        /// </summary>
        public List<string> BuildItemIconNames(DungeonDetailVO dropList)
        {
            var names = dropList.drops.Where(d => d.content_type == RewardType.Item)
                .Select(item => item.icon_path)
                .Distinct()
                .Except(itemIconNames)
                .ToList();

            itemIconNames.AddRange(names);
            return names;
        }

        /// <summary>
        /// Only rewards of weapon type, which load from the weapon bundle.
        /// </summary>
        public List<string> BuildWeaponIconNames(List<DungeonVO> dungeons)
        {
            var names = dungeons.Where(d => d.reward.content_type == RewardType.Weapon)
                .Select(d => d.reward.icon_path)
                .Distinct()
                .Except(weaponIconNames)
                .ToList();

            weaponIconNames.AddRange(names);
            return names;
        }

        public List<string> BuildWeaponIconNames(DungeonDetailVO dropList)
        {
            var names = dropList.drops.Where(d => d.content_type == RewardType.Weapon)
                .Select(w => w.icon_path)
                .Distinct()
                .Except(weaponIconNames)
                .ToList();

            weaponIconNames.AddRange(names);
            return names;
        }

        /// <summary>
        /// Only Shikihime-type dungeons carry a unit whose face icon is needed.
        /// </summary>
        public List<string> BuildUnitIconNames(List<DungeonVO> dungeons)
        {
            var names = dungeons.Where(d => d.dungeon_type == DungeonVO.DungeonType.Shikihime)
                .Select(d => d.unit.face_icon_path)
                .Distinct()
                .Except(unitIconNames)
                .ToList();

            unitIconNames.AddRange(names);
            return names;
        }

        /// <summary>
        /// Each support is shown by its first unit's face.
        /// </summary>
        public List<string> BuildUnitIconNames(List<DungeonSupportVO> supports)
        {
            var names = supports.Select(s => s.first_unit.face_icon_path)
                .Distinct()
                .Except(unitIconNames)
                .ToList();

            unitIconNames.AddRange(names);
            return names;
        }

        public List<string> BuildTitleIconNames(List<DungeonSupportVO> supports)
        {
            var names = supports.Select(s => s.title.icon_path)
                .Distinct()
                .Except(titleIconNames)
                .ToList();

            titleIconNames.AddRange(names);
            return names;
        }

        /// <summary>
        /// A required item code of 0 means no requirement. Otherwise the player must hold that item
        /// in items with at least the required count. Example: needs 3 and holds 2 gives false;
        /// holds 3 gives true; not held gives false.
        /// </summary>
        private bool HasSufficientItem(DungeonVO dungeon)
        {
            if (dungeon.require_item.code == 0)
            {
                return true;
            }
            var heldItem = items.Find((item) => item.code == dungeon.require_item.code);
            return heldItem != null && !(heldItem.num < dungeon.require_item.num);
        }

        /// <summary>
        /// Copies rank, stamina, raid points and charge points from the response into the shared
        /// player, which the header and the AP and RP checks read.
        /// </summary>
        static private void UpdatePlayerInfo(DungeonTabListVO vo)
        {
            App.core.player.rank = vo.player.rank;
            App.core.player.stamina = vo.player.stamina;
            App.core.player.raid_point = vo.player.raid_point;
            App.core.player.charge_point = vo.player.charge_point;
        }

        static private void UpdatePlayerInfo(ShowDungeonsVO vo)
        {
            App.core.player.rank = vo.player.rank;
            App.core.player.stamina = vo.player.stamina;
            App.core.player.raid_point = vo.player.raid_point;
            App.core.player.charge_point = vo.player.charge_point;
        }

        /// <summary>
        /// Sets the menu button and header before the fade, since both depend on multi_flg.
        /// </summary>
        public override IEnumerator FadeIn()
        {
            Core.App.layer.menu.ShowMenuButton(multi_flg ? "MultiDungeon" : "SoloDungeon");
            Core.App.layer.header.Show(true, true, false, false);
            yield return fader.FadeIn();
        }

        /// <summary>
        /// The title is hidden before the fade so it does not stay over the next scene.
        /// </summary>
        public override IEnumerator FadeOut()
        {
            HideTitle();
            yield return fader.FadeOut(true);
        }

        /// <summary>
        /// new hides the inherited member of the same name. OnClickDungeonCell uses this overload
        /// for the story dungeon start result.
        /// </summary>
        static new public void UpdatePlayerInfo(BattleResultVO vo)
        {
            App.core.player.rank = vo.player.rank;
            App.core.player.stamina = vo.player.stamina;
            App.core.player.raid_point = vo.player.raid_point;
            App.core.player.charge_point = vo.player.charge_point;
        }

        // 直接ダンジョンを開く
        public static void LoadDirectDungeon(DungeonVO dungeon)
        {
            // Opens one dungeon straight at the deck scene. It fetches that dungeon's listing,
            // rebuilds the scene, and uses the onFinish hook in place of Init's fade-in.
            App.layer.modal.ShowBlankModal();
            Core.App.layer.modal.ShowLoading(1.4f);

            App.proxy.dungeon.ShowDungeons(dungeon.code).Done(delegate (ShowDungeonsVO vo)
            {
                UpdatePlayerInfo(vo);
                //ダンジョン情報を再生成
                LoadWithVO(vo, (scene) =>
                {
                    //更新前ダンジョン情報から飛んできたので
                    //新しくなった最新の情報から再度情報を取得
                    scene.dungeonSelectView.dungeon = vo.dungeons.Find(d => d.code == dungeon.code);
                    // If the fresh listing no longer contains the code, the deck scene is not
                    // opened.
                    if (scene.dungeonSelectView.dungeon != null)
                    {
                        scene.DirectOpenDungeon(dungeon);
                    }
                });


            }).Catch(ShowError);
        }

        //ダンジョン詳細モーダルを実行
        private void DirectOpenDungeon(DungeonVO dungeon)
        {
            // Unlike ShowDeckSelectView this does not check multi_flg. Both deck callbacks start
            // FadeIn, because Init skipped it when onFinish was given.
            dungeonSkipGO.SetActive(false);
            DeckScene.Load(
                true,
                !(dungeonSelectView.dungeon.npc_num == 0),
                HideDungeonSelectView,
                () =>
                {
                //前シーンとのフェードのタイミング調整
                StartCoroutine(FadeIn());

                    if (dungeonSelectView.dungeon.npc_num == 0)
                    {
                        OnClickSoloDepartureButton(new List<int>(), new List<int>());
                    }
                    else
                    {
                        ShowSelectSupportView(dungeonSelectView.dungeon);
                    }
                    // The header is hidden again after the departure or support step has begun.
                    Core.App.layer.header.Show(false, false, false, false);
                }, () =>
                {
                        //前シーンとのフェードのタイミング調整
                        StartCoroutine(FadeIn());
                    // Returns to the listing state as a normal back action would, after the
                    // fade-in has been started.
                    HideDeckSelectView();
                }, dungeon_skip_ticket_num,
                dungeonSelectView.dungeon.show_skip_flg,
                dungeonSelectView.dungeon.can_skip_flg,
                OnClickDelegateButton
            );
        }
    }
}
