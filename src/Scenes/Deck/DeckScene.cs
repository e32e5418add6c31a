/*
 * Loads the player's decks from the server, opens the deck-editing scene and fills its views, with
 * deck-select and dungeon-skip options. Load fetches the decks, and LoadWithInit copies the
 * options onto the scene instance and starts LoadDeckAssets. That coroutine loads weapon icons,
 * then face icons, and only then calls Init, which wires the deck view, the power view and the
 * three pickers. The Build methods share two lists of names already requested, so each later load
 * asks the asset bundles only for icons not yet loaded in this scene instance. Leaving the scene
 * saves the deck name, then its slots, then selects the deck on the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Core;
using Core.VO;
using Scenes.Home;
using System;

namespace Scenes.Deck
{
    public class DeckScene : BaseScene
    {
        [SerializeField] public DeckView deckView;
        [SerializeField] DeckUnitSelector unitSelector;
        [SerializeField] DeckSubUnitSelector subUnitSelector;
        [SerializeField] DeckWeaponSelector weaponSelector;

        [SerializeField] GameObject uiObject;

        [SerializeField] Button deckSelectButton;

        [SerializeField] Shared.Number dungeonSkipTicket;

        [SerializeField] Button dungeonSkipButton;

        [SerializeField] DeckPowerView bottomDeckPowerView;

        [SerializeField] GameObject titleHeader;

        /// <summary>
        /// When true, the scene is loaded additively over the current scenes and the decide button
        /// is shown. Back and decide then unload this scene and call onBack or onSelect instead of
        /// loading the home scene.
        /// </summary>
        bool deckSelectMode;
        /// <summary>
        /// Chooses the decide button's sprite: decideButtonSprite when true, sallyButtonSprite when
        /// false.
        /// </summary>
        bool supportSelect = true;

        /// <summary>
        /// Shown on the ticket counter. The skip button is interactable only when this is above
        /// zero and canSkipDungeon is true.
        /// </summary>
        int dungeon_skip_ticket_num;

        bool showSkipButton;

        bool canSkipDungeon;

        /// <summary>
        /// The callbacks are set by LoadWithInit before any asset loads. onFinishLoad is invoked
        /// only in deck-select mode, once Init has set up the decide button.
        /// </summary>
        System.Action onFinishLoad;
        System.Action onSelect;
        System.Action onBack;
        System.Action<int> onSkip;

        [SerializeField] Sprite decideButtonSprite;
        [SerializeField] Sprite sallyButtonSprite;

        /// <summary>
        /// Sound source added by Init on first use. OnClickCell plays cue 1 on it when a picker
        /// cell is clicked.
        /// </summary>
        CriAtomSource cri;

        /// <summary>
        /// Looks the component up on first access and caches it in _deckAssets.
        /// </summary>
        public DeckAssets deckAssets
        {
            get {
                if (_deckAssets == null) {
                    _deckAssets = GetComponent<DeckAssets>();
                }
                return _deckAssets;
            }
        }

        DeckAssets _deckAssets;

        /// <summary>
        /// Shows the loading modal and fetches the decks before opening the scene. A failed fetch
        /// goes to ShowError and the scene is not opened.
        /// </summary>
        public static void Load(bool deckSelectMode = false, bool supportSelect = true, System.Action onFinishLoad = null, System.Action onSelect = null, System.Action onBack = null, int dungeon_skip_ticket_num = 0, bool showSkipButton = false, bool canSkipDungeon = false, System.Action<int> onSkip = null)
        {
            App.layer.modal.ShowLoading();
            App.proxy.deck.Get().Done(vo =>
            {
                LoadWithInit(vo, deckSelectMode, supportSelect, onFinishLoad, onSelect, onBack, dungeon_skip_ticket_num, showSkipButton, canSkipDungeon, onSkip);
            })
            .Catch(ShowError);
        }
        /// <summary>
        /// Every option is stored on the scene inside the LoadScene callback, before LoadDeckAssets
        /// starts, because Init reads them when the assets finish. Deck-select mode loads the scene
        /// additively; otherwise all other scenes are removed.
        /// </summary>
        public static void LoadWithInit(DecksVO vo, bool deckSelectMode = false, bool supportSelect = true, System.Action onFinishLoad = null, System.Action onSelect = null, System.Action onBack = null, int dungeon_skip_ticket_num = 0, bool showSkipButton = false, bool canSkipDungeon = false, System.Action<int> onSkip = null)
        {
            Debug.Log(vo.json);
            LoadScene(SceneName.Deck, baseScene =>
            {
                var scene = baseScene as DeckScene;
                scene.SetCommonCamera();
                scene.deckSelectMode = deckSelectMode;
                scene.supportSelect = supportSelect;
                scene.onFinishLoad = onFinishLoad;
                scene.onSelect = onSelect;
                scene.onBack = onBack;
                scene.dungeon_skip_ticket_num = dungeon_skip_ticket_num;
                scene.showSkipButton = showSkipButton;
                scene.canSkipDungeon = canSkipDungeon;
                scene.onSkip = onSkip;
                scene.StartCoroutine(
                    scene.LoadDeckAssets(vo)
                );
            }, deckSelectMode ? SceneMode.Additional : SceneMode.RemoveAllScenes);
        }

        /// <summary>
        /// Both loads are awaited in turn, so the deck view never initializes before the weapon and
        /// face icons of every deck have been requested and yielded.
        /// </summary>
        public IEnumerator LoadDeckAssets(DecksVO vo)
        {
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.weapon_icon, BuildDeckWeaponSpriteAssetNames(vo), typeof(Sprite));
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_face_icon, BuildDeckUnitSpriteAssetNames(vo), typeof(Sprite));
            Init(vo);
        }

        /// <summary>
        /// Loads only the icons for the current deck's slots, then runs onFinish.
        /// </summary>
        public IEnumerator LoadCurrentDeckAssets(DecksVO vo, System.Action onFinish = null)
        {
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.weapon_icon, BuildCurrentDeckWeaponSpriteAssetNames(vo), typeof(Sprite));
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_face_icon, BuildCurrentDeckUnitSpriteAssetNames(vo), typeof(Sprite));
            onFinish?.Invoke();
        }

        /// <summary>
        /// Names already passed to the loader by this scene instance. Every Build method subtracts
        /// these names and then appends its result, so each name is requested at most once.
        /// </summary>
        List<string> unitAssetNames = new List<string>();
        List<string> weaponAssetNames = new List<string>();

        public IEnumerator LoadAllUnitAssets(DecksVO vo, System.Action onFinish = null)
        {
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_face_icon, BuildAllUnitSpriteAssetNames(vo), typeof(Sprite));
            onFinish?.Invoke();
        }
        public IEnumerator LoadAllWeaponAssets(DecksVO vo, System.Action onFinish = null)
        {
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.weapon_icon, BuildAllWeaponSpriteAssetNames(vo), typeof(Sprite));
            onFinish?.Invoke();
        }
        /// <summary>
        /// Collects the face icons of the current deck's main units and of its sub units; a
        /// sub_unit_id of 0 means an empty sub slot and is skipped. Example: the main icons are a
        /// and b and a sub icon is a, so Distinct gives [a, b]. If unitAssetNames already holds a,
        /// the method returns [b] and records b.
        /// </summary>
        public List<string> BuildCurrentDeckUnitSpriteAssetNames(DecksVO vo)
        {
            var assetNames1 = vo.currentDeck.deck_units.Select(du =>
               vo.units.Find(u => u.id == du.unit_id).face_icon_path
            );
            var assetNames2 = vo.currentDeck.deck_units.Where(du => du.sub_unit_id != 0).Select(du =>
               vo.units.Find(u => u.id == du.sub_unit_id).face_icon_path
            );
            var assetNames = assetNames1.Concat(assetNames2).Distinct().ToList();

            foreach (var name in unitAssetNames)
            {
                assetNames.Remove(name);
            }
            unitAssetNames.AddRange(assetNames);

            return assetNames;
        }
        /// <summary>
        /// Works like the current-deck version, but covers the slots of every deck in vo.decks.
        /// </summary>
        public List<string> BuildDeckUnitSpriteAssetNames(DecksVO vo)
        {
            var assetNames1 = vo.decks.SelectMany(d =>
                d.deck_units.Select(du =>
                   vo.units.Find(u => u.id == du.unit_id).face_icon_path
                )
            );
            var assetNames2 = vo.decks.SelectMany(d =>
                d.deck_units.Where(du => du.sub_unit_id != 0).Select(du =>
                   vo.units.Find(u => u.id == du.sub_unit_id).face_icon_path
                )
            );
            var assetNames = assetNames1.Concat(assetNames2).Distinct().ToList();

            foreach (var name in unitAssetNames)
            {
                assetNames.Remove(name);
            }
            unitAssetNames.AddRange(assetNames);

            return assetNames;
        }

        /// <summary>
        /// Covers every owned unit, which the unit pickers need. Names already loaded for the decks
        /// are dropped, so usually only the icons of units outside any deck remain.
        /// </summary>
        public List<string> BuildAllUnitSpriteAssetNames(DecksVO vo)
        {
            var assetNames = vo.units.Select(u => u.face_icon_path).Distinct().ToList();

            foreach (var name in unitAssetNames)
            {
                assetNames.Remove(name);
            }
            unitAssetNames.AddRange(assetNames);

            return assetNames;
        }

        /// <summary>
        /// A weapon_id of 0 means the slot has no weapon, so it is skipped.
        /// </summary>
        public List<string> BuildCurrentDeckWeaponSpriteAssetNames(DecksVO vo)
        {
            var assetNames = vo.currentDeck.deck_units.Where(du => du.weapon_id != 0).Select(du =>
               vo.weapons.Find(u => u.id == du.weapon_id).icon_path
            ).ToList();

            foreach (var name in weaponAssetNames)
            {
                assetNames.Remove(name);
            }
            weaponAssetNames.AddRange(assetNames);

            return assetNames;
        }
        public List<string> BuildDeckWeaponSpriteAssetNames(DecksVO vo)
        {
            var assetNames = vo.decks.SelectMany(d =>
                d.deck_units.Where(du => du.weapon_id != 0).Select(du =>
                   vo.weapons.Find(u => u.id == du.weapon_id).icon_path
                )
            ).Distinct().ToList();

            foreach (var name in weaponAssetNames)
            {
                assetNames.Remove(name);
            }
            weaponAssetNames.AddRange(assetNames);

            return assetNames;
        }

        /// <summary>
        /// Covers every owned weapon for the weapon picker, minus the icons already requested.
        /// </summary>
        public List<string> BuildAllWeaponSpriteAssetNames(DecksVO vo)
        {
            var assetNames = vo.weapons.Select(w => w.icon_path).Distinct().ToList();

            foreach (var name in weaponAssetNames)
            {
                assetNames.Remove(name);
            }
            weaponAssetNames.AddRange(assetNames);

            return assetNames;
        }

        /// <summary>
        /// The sound source is created only once per scene instance. All views and pickers get the
        /// same vo, and each picker gets the bottom power view and the click-sound callback.
        /// </summary>
        public void Init(DecksVO vo)
        {
            if (cri == null)
            {
                cri = gameObject.AddComponent<CriAtomSource>();
                cri.cueSheet = "se_system";
                cri.playOnStart = false;
                cri.loop = false;
            }
            deckView.Init(vo, this);
            bottomDeckPowerView.Init(vo);
            unitSelector.Init(this, vo, bottomDeckPowerView, OnClickCell);
            subUnitSelector.Init(this, vo, bottomDeckPowerView, OnClickCell);
            weaponSelector.Init(this, vo, bottomDeckPowerView, OnClickCell);

            ShowDeckHeader();
            deckView.Show();

            deckSelectButton.SetActive(deckSelectMode);
            if (deckSelectMode)
            {
                // In deck-select mode, the click saves the name and the slots through UpdateDeck,
                // then selects this deck on the server. Only after that succeeds does it unload
                // the scene and call onSelect.
                deckSelectButton.GetComponent<Image>().sprite = supportSelect ? decideButtonSprite : sallyButtonSprite; ;
                deckSelectButton.SetListener(() =>
                {
                    UpdateDeck(deckView.currentDeck, deckView.deckName, () =>
                    {
                        App.proxy.deck.Select(deckView.currentDeck.id)
                            .Done(_ =>
                            {
                             StartCoroutine(DeckScene.Unload(SceneName.Deck));
                                onSelect();
                            })
                            .Catch(ShowError);
                    });
                });

                onFinishLoad?.Invoke();
            }

            // The skip button and the ticket counter are shown or hidden together.
            if (showSkipButton)
            {
                dungeonSkipButton.SetActive(true);
                dungeonSkipTicket.SetActive(true);
                dungeonSkipTicket.SetNum(dungeon_skip_ticket_num);
            }
            else
            {
                dungeonSkipButton.SetActive(false);
                dungeonSkipTicket.SetActive(false);
            }

            // The listener reads the current deck's id at click time, so the skip uses whichever
            // deck is on screen then.
            if (canSkipDungeon && dungeon_skip_ticket_num > 0)
            {
                dungeonSkipButton.SetInteractable(true);
                dungeonSkipButton.SetListener(() =>
                {
                    onSkip(deckView.currentDeck.id);
                });
            }
            else
            {
               dungeonSkipButton.SetInteractable(false);
            }

            // On the first visit the help view is shown only once the tutorial is finished, and
            // the fade-in waits until that help view is closed. In every other case the scene
            // fades in at once.
            if (!App.core.player.HasVisited(AppConst.SceneType.Deck))
            {
                if(App.core.player.IsTutorialFinished)
                {
                    App.layer.tutorial.ShowHelpView(AppConst.SceneType.Deck, () =>
                    {
                        StartCoroutine(FadeIn());
                    });
                }
                else
                {
                    StartCoroutine(FadeIn());
                }
            }
            else
            {
                StartCoroutine(FadeIn());
            }
        }

        void OnClickCell()
        {
            if (cri != null)
            {
                cri.Play(1);
            }
        }

        /// <summary>
        /// The back action of the deck view is BackToPreviousScene. The title header is hidden here
        /// and shown by the picker headers.
        /// </summary>
        public void ShowDeckHeader()
        {
            ShowTitle(string.Empty, string.Empty, () =>
            {
                BackToPreviousScene();
            });
            titleHeader.SetActive(false);
        }

        /// <summary>
        /// Leaving is blocked while any slot has no main unit. In that case CheckCurrentDeck shows
        /// an error and nothing else happens.
        /// </summary>
        void BackToPreviousScene()
        {
            if (CheckCurrentDeck())
            {
                if (deckSelectMode)
                {
                    StartCoroutine(DeckScene.Unload(SceneName.Deck));
                    onBack();
                }
                else
                {
                    HomeScene.Load();
                }
            }
        }

        bool CheckCurrentDeck()
        {
            // A unit_id of 0 marks an empty main slot.
            if (deckView.currentDeck.deck_units.Any(deckUnit => deckUnit.unit_id == 0))
            {
                ShowError(new System.Exception("ユニットは8体設定する必要があります。"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The back action closes the given picker, which can be the main-unit or the sub-unit
        /// picker, and restores the deck view and its header.
        /// </summary>
        public void ShowSelectUnitHeader(DeckUnitSelector selector)
        {
            ShowTitle("式姫を選択", "デッキに加える式姫を選択します", () =>
            {
                selector.Hide();
                uiObject.SetActive(false);
                deckView.Show();
                ShowDeckHeader();
            });
            titleHeader.SetActive(true);
        }

        void ShowSelectWaeaponHeader()
        {
            ShowTitle("武器を選択", "式姫が持つ武器を選択します", () =>
            {
                weaponSelector.Hide();
                uiObject.SetActive(false);
                deckView.Show();
                ShowDeckHeader();
            });
            titleHeader.SetActive(true);
        }

        public override IEnumerator FadeIn()
        {
            App.layer.menu.ShowMenuButton("Deck");
            yield return fader.FadeIn();
        }

        /// <summary>
        /// The blank modal covers the screen while the deck is saved and selected, and it is hidden
        /// only after the Select call succeeds. The save runs through callbacks, so the fade starts
        /// without waiting for the server.
        /// </summary>
        public override IEnumerator FadeOut()
        {
            App.layer.modal.ShowBlankModal();
            UpdateDeck(deckView.currentDeck, deckView.deckName, () =>
            {
                App.proxy.deck.Select(deckView.currentDeck.id)
                    .Done(_ =>
                    {
                        App.layer.modal.HideBlankModal();
                    })
                    .Catch(ShowError);
            });
            yield return fader.FadeOut(true);
        }

        const string warnMsg = "式姫が編成されていません。先に式姫を選択してください。";

        /// <summary>
        /// Loads the face icons of every owned unit not yet requested, then swaps the deck view for
        /// the unit picker. The loading modal stays up until the swap is done.
        /// </summary>
        public void OnChangeDeckUnit(Core.VO.DeckUnitVO vo, Core.VO.UnitVO unitVO)
        {
			App.layer.modal.ShowLoading();
			StartCoroutine(LoadAllUnitAssets(deckView.decks, () =>
            {
                ShowSelectUnitHeader(unitSelector);
                deckView.Hide();
                unitSelector.SetActive(true);
                uiObject.SetActive(true);
                unitSelector.Show(vo, unitVO, deckView.currentDeck);
				App.layer.modal.HideLoading();
			}));
        }

        /// <summary>
        /// Shows the sub unit picker in place of the deck view. An empty main slot shows a warning
        /// instead, because a sub unit needs a main unit.
        /// </summary>
        public void OnChangeSubUnit(Core.VO.DeckUnitVO vo, Core.VO.UnitVO unitVO)
        {
            if (vo.unit_id > 0)
            {
                StartCoroutine(LoadAllUnitAssets(deckView.decks, () =>
                {
                    ShowSelectUnitHeader(subUnitSelector);
                    deckView.Hide();
                    subUnitSelector.SetActive(true);
                    uiObject.SetActive(true);
                    subUnitSelector.Show(vo, unitVO, deckView.currentDeck);
                }));
            }
            else
            {
                App.layer.modal.ShowNoticeMessage(warnMsg);
            }
        }

        /// <summary>
        /// An empty main slot shows a warning, because a weapon needs a main unit. Otherwise the
        /// weapon icons are loaded first, and the picker receives the UnitVO of the slot's main
        /// unit.
        /// </summary>
        public void OnChangeWeapon(Core.VO.DeckUnitVO vo, Core.VO.WeaponVO weaponVO)
        {
            if (vo.unit_id > 0)
            {
				App.layer.modal.ShowLoading();
				StartCoroutine(LoadAllWeaponAssets(deckView.decks, () =>
				{
					ShowSelectWaeaponHeader();
					deckView.Hide();
					Core.VO.UnitVO unitVO = deckView.decks.FindUnit(vo.unit_id);
					weaponSelector.SetActive(true);
					uiObject.SetActive(true);
					weaponSelector.Show(vo, unitVO, weaponVO, deckView.currentDeck);
					App.layer.modal.HideLoading();
				}));
            }
            else
            {
                App.layer.modal.ShowNoticeMessage(warnMsg);
            }
        }

        /// <summary>
        /// The name is saved first and the slots second, so onFinish runs only after both have
        /// completed.
        /// </summary>
        public void UpdateDeck(DeckVO deck, string newName, System.Action onFinish = null)
        {
             SaveDeckName(deck, newName, () => { SaveDeck(deck, onFinish); });
        }

        /// <summary>
        /// When the name is unchanged, no server call is made and onFinish runs at once. On success
        /// the name is taken from the server's response; on failure it is reset to the value read
        /// before the call.
        /// </summary>
        public void SaveDeckName(DeckVO deck, string newName, System.Action onFinish = null)
        {
            var oldname = deck.name;
            if (deck.name == newName)
            {
                onFinish?.Invoke();
            }
            else
            {
                App.layer.modal.ShowLoading();
                App.proxy.deck.ChangeName(deck.id, newName)
                    .Done(vo =>
                    {
                        App.layer.modal.HideLoading();
                        deck.name = vo.deck.name;
						onFinish?.Invoke();
                    })
                    .Catch(e => { deck.name = oldname; ShowError(e); });
            }
        }

        /// <summary>
        /// Sends one UpdateDeckUnitVO per slot, in slot order, holding the unit, sub unit and
        /// weapon ids; 0 stands for an empty place. The blank modal is hidden after onFinish only
        /// when a callback was given.
        /// </summary>
        public void SaveDeck(DeckVO deck, System.Action onFinish = null)
        {
            App.layer.modal.ShowBlankModal();
            Debug.Log("OnDecide:" + deck.json);
            var updateUnitIds = deck.deck_units.Select(u => new UpdateDeckUnitVO(u.unit_id, u.sub_unit_id, u.weapon_id)).ToList();
            App.proxy.deck.Update(deck.id, updateUnitIds).Done(deckVO =>
            {
                Debug.Log("Result:" + deckVO.json);
                if (onFinish != null)
                {
                    onFinish();
                    App.layer.modal.HideBlankModal();
                }
            })
            .Catch(ShowError);
        }
    }
}
