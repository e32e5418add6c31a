/*
 * Runs the dungeon waiting room. The static loaders call the server first and then open this scene
 * with all other scenes removed. A fresh room starts in a pre-create state where entry is null and
 * only the owner's slot and the settings are shown. Once the room exists, a Faye subscription to
 * its channel feeds messages into a Notifier queue, and Update drains that queue each frame.
 * Room-change messages redraw the room and players, and a battle-start message unsubscribes and
 * loads the battle. Update also advances an elapsed-time counter. Pause and resume keep the
 * subscription state and check the player's status again on return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using Faye;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Core.Faye.Message;
using LitJson;
using Scenes.Home;
using Scenes.Battle;
using System.Text.RegularExpressions;
using Scenes.Dungeon;

namespace Scenes.DungeonEntry
{
    public class DungeonEntryScene : BaseScene
    {
        private const string PageTitle = "参加者受付中";
        private const string PageDescription = "4人揃うと自動で戦闘が開始されます";

        [SerializeField] Button exitButton;
        [SerializeField] Button createButton;
        [SerializeField] Button cancelButton;
        [SerializeField] List<DungeonEntryPlayerView> players;
        [SerializeField] Text elapsedTime;

        [SerializeField] Text roomNum;
        [SerializeField] Text publicRoom;
        [SerializeField] Text notCreated;
        [SerializeField] Image dungeonImage;

        [SerializeField] Button settingToggle;
        [SerializeField] DungeonEntrySettingView settingView;
        [SerializeField] DungeonEntryExitConfirmView exitConfirmView;
        [SerializeField] Text inPreparationText;

        [HideInInspector]
        public DungeonEntryVO entry;
        /// <summary>
        /// A value of -1 means the timer has not started, and Update skips drawing it until
        /// StartCountElapsedTime sets a real value.
        /// </summary>
        private int elapsedSeconds = -1;
        /// <summary>
        /// Filled by the subscription and emptied in Update. When it is null, Update does no
        /// message processing.
        /// </summary>
        private Notifier notifier;
        private Texture2D dungeonImageTexture;
        private float startTime;
        private Coroutine co;
        /// <summary>
        /// Title icon paths already requested, so BuildAssetNames does not load them twice. Dispose
        /// and Resume clear it.
        /// </summary>
        private List<string> titleIconNames = new List<string>();

        /// <summary>
        /// Fetches the data for a new room but does not create the room, so entry stays null until
        /// OnClickCreateButton succeeds. If the request fails, the player goes back to the dungeon
        /// list for that dungeon.
        /// </summary>
        public static void LoadWithCreate(DungeonVO dungeon)
        {
            App.layer.modal.ShowLoading(1.4f);
            App.proxy.dungeonEntry.NewRoom(dungeon.code).Done(vo =>
            {
                LoadScene("DungeonEntry", baseScene =>
                {
                    var scene = baseScene as DungeonEntryScene;
                    scene.LoadAssets(vo, App.core.player);
                }, SceneMode.RemoveAllScenes);
            }).Catch(e =>
            {
                ShowError(e);
                DungeonScene.LoadDungeons(dungeon.code);
            });
        }

        public static void LoadWithJoin(int dungeon_code)
        {
            App.proxy.dungeonEntry.Join(dungeon_code).Done(vo =>
            {
                LoadWithVO(vo.dungeon_entry);
            }).Catch(e =>
            {
                ShowError(e);
                DungeonScene.LoadDungeons(dungeon_code);
            });
        }

        /// <summary>
        /// If joining by room number fails, the player is sent to the dungeon scene instead of a
        /// specific dungeon list.
        /// </summary>
        public static void LoadWithJoinRoom(string room_num)
        {
            App.proxy.dungeonEntry.JoinRoom(room_num).Done(vo =>
            {
                LoadWithVO(vo.dungeon_entry);
            }).Catch(e =>
            {
                ShowError(e);
                DungeonScene.Load(true);
            });
        }

        /// <summary>
        /// If joining by entry id fails, only an error is shown and the current scene stays.
        /// </summary>
        public static void LoadWithJoinRoom(int entry_id)
        {
            App.proxy.dungeonEntry.JoinRoom(entry_id).Done(vo =>
            {
                LoadWithVO(vo.dungeon_entry);
            }).Catch(ShowError);
        }

        public static void LoadWithVO(DungeonEntryVO entry)
        {
            LoadScene("DungeonEntry", baseScene =>
            {
                var scene = baseScene as DungeonEntryScene;
                scene.LoadAssets(entry);
            }, SceneMode.RemoveAllScenes);
        }

        public void LoadAssets(NewRoomVO vo, PlayerVO player)
        {
            // The path is recorded so that a later BuildAssetNames call does not reload the
            // owner's icon.
            titleIconNames.Add(player.title.icon_path);
            StartCoroutine(
                LoadAssetsInternal(player.title.icon_path, vo.dungeon.image_path, () =>
                {
                    Init(vo);
                }));
        }


        public void LoadAssets(DungeonEntryVO entry)
        {
            // The notifier and entry are set before the subscription, so Enqueue has a target and
            // Update and FadeOut can see the room.
            notifier = new Notifier();
            this.entry = entry;
            StartCoroutine(
                LoadAssetsInternal(entry.dungeon.image_path, () =>
                {
                    Subscribe(entry.id, notifier, () =>
                    {
                        Init(entry);
                    });
                }));
        }

        public IEnumerator LoadAssetsInternal(string titleIconPath, string dungeonImagePath, Action onFinish)
        {
            // On a load error the texture stays unset and onFinish still runs, so InitDungeonInfo
            // must allow a null texture.
            yield return App.loader.GetTexture(dungeonImagePath, texture =>
            {
                dungeonImageTexture = texture;
            }, error =>
            {
                ShowError(new Exception(error));
            });
            // Puts the owner's title icon into sceneAssets before onFinish, so players[0].Init can
            // find the sprite.
            yield return sceneAssets.LoadAssetsFromBundle(Paths.title_icon, new List<string> { titleIconPath }, typeof(Sprite));
            onFinish();
        }

        /// <summary>
        /// Loads only the dungeon image. For joined rooms, InitPlayersInfo loads the title icons.
        /// </summary>
        public IEnumerator LoadAssetsInternal(string dungeonImagePath, Action onFinish)
        {
            yield return App.loader.GetTexture(dungeonImagePath, texture =>
            {
                dungeonImageTexture = texture;
            }, error =>
            {
                ShowError(new Exception(error));
            });
            onFinish();
        }

        /// <summary>
        /// Sets up the pre-create state. The settings are open and the toggle shows but stays
        /// disabled until the room exists. Create and cancel replace the exit button, and no timer
        /// runs because entry is null.
        /// </summary>
        public void Init(NewRoomVO vo)
        {
            InitDungeonInfo(vo.dungeon);
            InitRoomInfo();
            players[0].Init(App.core.player, sceneAssets);
            for (int i = 1; i < players.Count; i++)
            {
                players[i].Reset();
            }

            settingView.Init(vo.dungeon, vo.chat_groups, MakePublic, NotifyChatGroups);
            settingView.Show();
            settingToggle.SetActive(true);
            settingToggle.SetListener(() =>
            {
                settingView.SetActive(!settingView.isActiveAndEnabled);
            });
            settingToggle.SetInteractable(false);

            createButton.SetListener(() =>
            {
                OnClickCreateButton(vo.dungeon.code);
            });
            createButton.SetActive(true);
            cancelButton.SetListener(() =>
            {
                DungeonScene.LoadDungeons(vo.dungeon.code);
            });
            cancelButton.SetActive(true);
            exitButton.SetActive(false);

            inPreparationText.SetActive(false);

            // A no-op back action, since the player leaves through the cancel button here.
            ShowTitle(PageTitle, PageDescription, () => { });

            StartCoroutine(FadeIn());
        }

        public void Init(DungeonEntryVO entry)
        {
            StartCountElapsedTime();
            InitDungeonInfo(entry.dungeon);
            InitRoomInfo();
            InitPlayersInfo();

            // Only the owner gets the settings panel and a working toggle.
            if (isOwner)
            {
                settingView.Init(entry, MakePublic, NotifyChatGroups);
                settingToggle.SetInteractable(true);
                settingToggle.SetListener(() =>
                {
                    settingView.SetActive(!settingView.isActiveAndEnabled);
                });
            }

            createButton.SetActive(false);
            cancelButton.SetActive(false);
            settingToggle.SetActive(isOwner);
            settingToggle.SetActive(isOwner);
            settingView.Hide();
            // Confirming in the exit dialog calls Leave.
            exitConfirmView.Init(Leave);

            exitButton.SetListener(OnClickExitButton);
            exitButton.SetActive(true);

            ShowTitle(PageTitle, PageDescription, OnClickExitButton);

            StartCoroutine(FadeIn());
        }

        #region Elapsed Time

        /// <summary>
        /// Uses only the loaded texture. With a null texture it returns early and the image keeps
        /// its current sprite.
        /// </summary>
        private void InitDungeonInfo(DungeonVO dungeon)
        {
            if (dungeonImageTexture == null)
            {
                return;
            }
            var rect = new Rect(0, 0, dungeonImageTexture.width, dungeonImageTexture.height);
            dungeonImage.sprite = Sprite.Create(dungeonImageTexture, rect, Vector2.zero);
        }

        /// <summary>
        /// With no entry, only the "not created" label shows. A public room shows the public label,
        /// and a private room shows its room number instead.
        /// </summary>
        private void InitRoomInfo()
        {
            notCreated.SetActive(entry == null);
            if (entry == null)
            {
                publicRoom.SetActive(false);
                roomNum.SetActive(false);
            }
            else
            {
                publicRoom.SetActive(entry.public_flg);
                roomNum.SetActive(!entry.public_flg);
                roomNum.text = string.Format("部屋番号: {0}", entry.room_num);
            }
        }

        /// <summary>
        /// Loads only icons not requested before and fills the four slots in the order owner,
        /// member1, member2, member3 after loading finishes. A full party hides exit, shows the
        /// preparing text and makes the title back action a no-op.
        /// </summary>
        private void InitPlayersInfo()
        {
            StartCoroutine(
                sceneAssets.LoadAssetsFromBundle(Paths.title_icon, BuildAssetNames(entry), typeof(Sprite), _ =>
                {
                    if (isFullParty == true)
                    {
                        exitButton.SetActive(false);
                        inPreparationText.text = "戦闘準備中";
                        inPreparationText.SetActive(true);
                        ShowTitle(PageTitle, PageDescription, () => { });
                    }
                    players[0].Init(entry.owner, sceneAssets);
                    players[1].Init(entry.member1, sceneAssets);
                    players[2].Init(entry.member2, sceneAssets);
                    players[3].Init(entry.member3, sceneAssets);
                })
            );
        }

        #endregion

        #region Actions

        /// <summary>
        /// The blank and loading modals block input during the request. A new notifier is made
        /// before subscribing. On failure both modals are hidden and the scene stays in the
        /// pre-create state.
        /// </summary>
        private void OnClickCreateButton(int dungeon_code)
        {
            App.layer.modal.ShowBlankModal();
            App.layer.modal.ShowLoading(1.4f);
            notifier = new Notifier();
            App.proxy.dungeonEntry.CreateRoom(dungeon_code, settingView.isPublic, settingView.selectedChatGroupIds).Done(_ =>
            {
                Subscribe(_.dungeon_entry.id, notifier, () =>
                {
                    {
                        // From here on, the room's state comes from the server's reply, which
                        // turns the scene into a live room like Init(DungeonEntryVO).
                        entry = _.dungeon_entry;
                        StartCountElapsedTime();
                        settingToggle.SetInteractable(true);
                        settingView.Hide();

                        settingView.ActivateSettingChangeButton();
                        settingView.UpdateSettings(entry);
                        createButton.SetActive(false);
                        cancelButton.SetActive(false);
                        exitConfirmView.Init(Leave);

                        exitButton.SetListener(OnClickExitButton);
                        exitButton.SetActive(true);

                        ShowTitle(PageTitle, PageDescription, OnClickExitButton);

                        InitRoomInfo();
                        InitPlayersInfo();
                        App.layer.modal.HideLoading();
                        App.layer.modal.HideBlankModal();
                    }
                });
            }).Catch(e =>
            {
                App.layer.modal.HideLoading();
                App.layer.modal.HideBlankModal();
                ShowError(e);
            });
        }

        /// <summary>
        /// The displayed time is the server's elapsed_seconds plus the real time passed since this
        /// call, which is unaffected by timeScale.
        /// </summary>
        private void StartCountElapsedTime()
        {
            startTime = Time.realtimeSinceStartup;
            elapsedSeconds = entry.elapsed_seconds;
            elapsedTime.SetActive(true);
        }

        /// <summary>
        /// The owner of a private room must confirm before leaving, and everyone else leaves at
        /// once.
        /// </summary>
        public void OnClickExitButton()
        {
            if (isOwner && !entry.public_flg)
            {
                exitConfirmView.Show();
            }
            else
            {
                Leave();
            }
        }

        public void Leave()
        {
            App.layer.modal.ShowBlankModal();
            App.layer.modal.ShowLoading(1.4f);
            App.proxy.dungeonEntry.Leave().Done(_ =>
            {
                // On failure the loading modal is hidden in Catch, and the player stays in the
                // room.
                DungeonScene.LoadDungeons(entry.dungeon.code);
            }).Catch(e =>
            {
                App.layer.modal.HideLoading();
                App.layer.modal.HideBlankModal();
                App.layer.modal.ShowNoticeMessage(e.Message);
            });
        }

        /// <summary>
        /// Errors go through ShowError.
        /// </summary>
        void MakePublic()
        {
            App.proxy.dungeonEntry.MakePublic().Catch(ShowError);
        }

        /// <summary>
        /// Unlike MakePublic, failures here show a notice message instead.
        /// </summary>
        void NotifyChatGroups(List<int> chat_group_ids)
        {
            App.proxy.dungeonEntry.NotifyChatGroups(chat_group_ids).Catch(e =>
            {
                App.layer.modal.ShowNoticeMessage(e.Message);
            });
        }

        #endregion

        protected override void Update()
        {
            if (elapsedSeconds >= 0)
            {
                // For example, elapsed_seconds 100 and 25.7 s since the start give 125, which
                // shows as 2 minutes 05 seconds, with the minutes padded to width 4.
                int secondsPassed = (int)(Time.realtimeSinceStartup - startTime) + elapsedSeconds;
                elapsedTime.text = string.Format("経過時間\u3000{0, 4}分 {1:00}秒", secondsPassed / 60, secondsPassed % 60);
            }

            if (notifier == null)
            {
                return;
            }
            JsonData msg = notifier.Dequeue();
            while (msg != null)
            {
                Dispatch(msg);
                // Stops draining if a dispatched message led to the notifier being cleared.
                if (notifier == null) { break; }
                msg = notifier.Dequeue();
            }
        }

        /// <summary>
        /// Reads the type from the message's data field, then turns that data back into JSON,
        /// unescapes it and parses it into the matching message class. Unknown types are only
        /// logged.
        /// </summary>
        private void Dispatch(JsonData msg)
        {
            JsonData _data = msg["data"];
            string type = (string)_data["type"];
            string data = Regex.Unescape(_data.ToJson());

            switch (type)
            {
                case "change_dungeon_entry":
                    ChangeDungeonEntry _cde = data.From<ChangeDungeonEntry>();
                    entry = _cde.dungeon_entry;
                    InitRoomInfo();
                    InitPlayersInfo();
                    // The owner's settings panel is kept in line with the server's current entry.
                    if (isOwner)
                    {
                        settingView.UpdateSettings(entry);
                    }
                    break;
                case "dungeon_entry_start_battle":
                    // Unsubscribes before loading the battle, so no further room messages are
                    // routed.
                    Unsubscribe(entry.id);
                    DungeonEntryStartBattle _de = data.From<DungeonEntryStartBattle>();
                    BattleScene.Load(_de.battle);
                    break;
                default:
                    Debug.LogError("DungeonEntry.Dispatch, not found msg_type:" + type);
                    break;
            }
        }

        bool isFullParty
        {
            // A slot counts as filled when its id is non-zero, and all four must be filled.
            get { return entry.owner.id != 0 && entry.member1.id != 0 && entry.member2.id != 0 && entry.member3.id != 0; }
        }

        bool isOwner
        {
            // Needs a non-null entry.
            get { return entry.owner.id == App.core.player.id; }
        }

        public override IEnumerator FadeIn()
        {
            yield return fader.FadeIn();
        }

        public override IEnumerator FadeOut()
        {
            // The subscription is dropped whenever the scene fades out, if a room exists by
            // then.
            if (entry != null)
            {
                Unsubscribe(entry.id);
            }
            yield return fader.FadeOut(true);
        }

        /// <summary>
        /// Clearing entry and notifier stops Update from processing messages.
        /// </summary>
        public override void Dispose()
        {
            entry = null;
            notifier = null;
            titleIconNames.Clear();
            base.Dispose();
        }

        #region Faye

        /// <summary>
        /// Every message on the room's channel is passed to the notifier queue. onSuccess runs
        /// straight after Subscribe returns, not on a server acknowledgement. Callers in this class
        /// ignore the returned subscription.
        /// </summary>
        public static Faye.Subscription Subscribe(int dungeon_entry_id, Notifier notifier, Action onSuccess)
        {
            var subscription = App.proxy.faye.client.Subscribe("/dungeon_entries/" + dungeon_entry_id, notifier.Enqueue);
            onSuccess();
            return subscription;
        }

        private static void Unsubscribe(int dungeon_entry_id)
        {
            App.proxy.faye.client.Unsubscribe("/dungeon_entries/" + dungeon_entry_id, _ =>
            {
                // 必ず返ってくるので何もしない
            });
        }

        #endregion

        #region Pause/Resume

        /// <summary>
        /// Unity calls this when the app goes to the background or comes back.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }

        void Pause()
        {
            // Calls only the base Dispose, skipping this class's override, so entry and notifier
            // survive for Resume.
            base.Dispose();
        }

        /// <summary>
        /// Acts only if a room exists. It detaches the notifier so no queued messages are handled
        /// while the status is checked. If the player is still in the room, it puts back the same
        /// notifier, takes the fresh entry and re-initializes. Otherwise it moves to the battle or
        /// the home scene.
        /// </summary>
        void Resume()
        {
            if (entry != null)
            {
                var _receiver = notifier;
                notifier = null;
                // Cleared so the title icons are requested again on re-init.
                titleIconNames.Clear();
                App.proxy.dungeonEntry.CheckStatus().Done(vo =>
                {
                    switch (vo.status)
                    {
                        case PlayerVO.STATUS.DUNGEON_ENTRY:
                            notifier = _receiver;
                            entry = vo.dungeon_entry;
                            StartCoroutine(LoadAssetsInternal(entry.dungeon.image_path, () => { Init(entry); }));
                            break;
                        case PlayerVO.STATUS.BATTLE:
                            BattleScene.Load(vo.battle);
                            break;
                        case PlayerVO.STATUS.NORMAL:
                            HomeScene.Load();
                            break;
                        default:
                            ShowError(new Exception("unknown player status:" + vo.status));
                            break;
                    }
                }).Catch(error =>
                {
                    ShowError(error);
                });
            }
        }

        #endregion

        /// <summary>
        /// Skips players whose title code is 0 and any icon path already requested. For example, if
        /// the owner and member1 share an icon, only one name is returned. Paths are marked as
        /// requested at the moment they are listed.
        /// </summary>
        private List<string> BuildAssetNames(DungeonEntryVO entry)
        {
            List<string> names = new List<string>();
            foreach (DungeonEntryPlayer player in new[] { entry.owner, entry.member1, entry.member2, entry.member3 })
            {
                if (player.title.code != 0 && !titleIconNames.Contains(player.title.icon_path))
                {
                    names.Add(player.title.icon_path);
                    titleIconNames.Add(player.title.icon_path);
                }
            }
            return names;
        }
    }
}
