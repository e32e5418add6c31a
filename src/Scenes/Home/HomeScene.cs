/*
 * Runs the home screen. Load shows a loading overlay, then sends a tutorial player to the tutorial
 * scene or requests home data and loads the Home scene with all other scenes removed. LoadAssets
 * loads, in order, the navigator, background and effect prefabs, the title icon, event item icons,
 * next-achievement reward assets and the banner texture. Only then does it call Init, because
 * InitVO looks up every asset in sceneAssets. InitVO stores the response, builds the scene and
 * binds buttons, FadeIn runs the login bonus flow and header setup, and window callbacks refresh
 * buttons and alerts.
 */
using System.Collections;
using Core;
using Core.VO;
using Jalriren.Cri;
using Scenes.Catalog;
using Scenes.Chat;
using Scenes.Friend;
using Scenes.Item;
using Scenes.Profile;
using Scenes.Dungeon;
using Shared;
using Shared.Modal;
using Shared.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Scenes.Gacha;
using Scenes.Tutorial;

namespace Scenes.Home
{
    public class HomeScene : BaseScene
    {
        [SerializeField]
        private PlayerInfoView playerInfo;

        [SerializeField]
        private GameObject navi;

        [SerializeField]
        private GameObject bg;

        [SerializeField]
        private Transform particleLayer;

        [SerializeField]
        private Button infoButton;

        [SerializeField]
        private Button presentButton;

        [SerializeField]
        private Button configButton;

        [SerializeField]
        private Button catalogButton;

        [SerializeField]
        private Button achievementButton;

        [SerializeField]
        private Button loginBonusButton;

        [SerializeField]
        private Button itemButton;

        [SerializeField]
        private Button friendButton;

        [SerializeField]
        private Button chatButton;

        [SerializeField]
        private Button nextAchievementButton;

        [SerializeField]
        private GameObject infoAlert;

        [SerializeField]
        private GameObject presentAlert;

        [SerializeField]
        private GameObject achievementAlert;

        [SerializeField]
        private GameObject friendAlert;

        [SerializeField]
        private GameObject chatAlert;

        [SerializeField]
        private NextAchievementBalloon nextAchievementBalloon;

        [SerializeField]
        private GameObject systemConfigWindowPrefab;

        [SerializeField]
        private GameObject achievementWindowPrefab;

        [SerializeField]
        private GameObject presentWindowPrefab;

        [SerializeField]
        private GameObject loginBonusWindowPrefab;

        [SerializeField]
        private LoginBonusReceiver loginBonusReceiver;

        [SerializeField]
        private Button banner;

        [SerializeField]
        private BannerView bannerView;

        [SerializeField]
        private EventItemsView eventItemsView;

        /// <summary>
        /// Holds the home response for later reads; UpdateNextAchievement replaces its
        /// next_achievement so the balloon button toggles the latest one.
        /// </summary>
        HomeResVO vo;

        /// <summary>
        /// Background instance created in InitVO; FadeOut reads its Animator, so FadeOut relies on
        /// InitVO having run.
        /// </summary>
        GameObject bgPrefab;
        /// <summary>
        /// LoadAssetsInternal sets this before Init runs, and InitVO reads it once. It stays null
        /// when there is no banner or the download fails, and BannerView then clears its image.
        /// </summary>
        Texture2D bannerImageTexture;

        public static void Load()
        {
            Core.App.layer.modal.ShowLoading();
            // Players who have finished the tutorial, or whose tutorial step is in the home
            // screen, get the home request; everyone else goes to the tutorial scene.
            if (App.core.player.IsTutorialFinished || App.core.player.tutorial.isInHome)
            {
                // On success the response goes to LoadWithVO; on failure ShowError receives the
                // error.
                App.Instance.StartCoroutine(App.proxy.home.Home(LoadWithVO, ShowError));
            }
            else
            {
                TutorialScene.Load();
            }
        }

        public static void LoadWithVO(HomeResVO vo)
        {
            // The callback receives the loaded scene as a base type and casts it, so the scene
            // named Home must carry a HomeScene.
            LoadScene("Home", baseScene =>
            {
                var scene = baseScene as HomeScene;
                scene.LoadAssets(vo);
            }, SceneMode.RemoveAllScenes);
        }

        public void LoadAssets(HomeResVO vo)
        {
            StartCoroutine(LoadAssetsInternal(vo, Init));
        }

        IEnumerator LoadAssetsInternal(HomeResVO vo, Action<HomeResVO> onFinish)
        {
            yield return sceneAssets.Load(BuildPrefabAssetNames(vo), typeof(GameObject));
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.title_icon, BuildTitleIConAssetNames(), typeof(Sprite));
            // Event item icons are loaded here with no callback; the items are only shown later
            // through UpdateEventItemInfo.
            yield return LoadEventItemAssetsInternal(vo.event_items);
            // Reward assets are loaded only when a next achievement exists, which matches the
            // balloon and button that use them.
            if (!vo.player.next_achievement.IsNull())
            {
                yield return RewardVO.LoadAssets(sceneAssets, vo.player.next_achievement.rewards);
            }
            if (vo.banner != null)
            {
                // Both callbacks run inside the yielded request, so bannerImageTexture is settled
                // before onFinish. A failed download reports the error but still lets the scene
                // initialise.
                yield return App.loader.GetTexture(vo.banner.banner_path, texture =>
                {
                    bannerImageTexture = texture;
                }, error =>
                {
                    ShowError(new Exception(error));
                    bannerImageTexture = null;
                });
            }
            onFinish(vo);
        }

        List<string> BuildPrefabAssetNames(HomeResVO vo)
        {
            var assetNames = new List<string>();
            assetNames.Add(vo.navi.illustration_path);
            assetNames.Add(vo.season.bg_path);
            // The effect prefab is requested only when the season has one, mirroring the check in
            // InitVO that instantiates it.
            if (vo.season.HasEffect)
            {
                assetNames.Add(vo.season.effect_path);
            }
            return assetNames;
        }

        List<string> BuildTitleIConAssetNames()
        {
            return new List<string>()
            {
                App.core.player.title.icon_path,
            };
        }

        IEnumerator LoadEventItemAssetsInternal(List<ItemVO> eventItems, Action<List<ItemVO>> onFinish = null)
        {
            // With no event items the bundle load is skipped, but onFinish still runs, so
            // ShowEventItems receives the empty list and hides every slot.
            if (eventItems.Any())
            {
                yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, BuildEventItemIconPaths(eventItems), typeof(Sprite));
            }
            if (onFinish != null)
            {
                onFinish.Invoke(eventItems);
            }
        }

        List<string> BuildEventItemIconPaths(List<ItemVO> eventItems)
        {
            var assetNames = new List<string>();
            foreach (var eventItem in eventItems)
            {
                assetNames.Add(eventItem.icon_path);
            }
            return assetNames;
        }

        public void Init(HomeResVO vo)
        {
            SetCommonCamera();
            InitVO(vo);
        }

        void InitVO(HomeResVO vo)
        {
            CriUtil.GetCategoriesInfo();

            this.vo = vo;

            // The background is added under bg and the instance is kept for FadeOut. The season
            // effect below replaces anything already under particleLayer.
            bgPrefab = bg.AddPrefab(sceneAssets.Find<GameObject>(vo.season.bg_path));

            if (vo.season.HasEffect)
            {
                particleLayer.gameObject.RemoveAll();
                GameObject season = sceneAssets.Find<GameObject>(vo.season.effect_path);
                GameObject seasonEffect = GameObject.Instantiate(season);
                seasonEffect.transform.SetParent(particleLayer, false);
            }

            playerInfo.Init(() =>
            {
                ProfileScene.Load(App.core.player.id, null, SceneMode.RemoveAllScenes);
            });

            playerInfo.SetInfo(sceneAssets.Find<Sprite>(App.core.player.title.icon_path));

            presentButton.SetListener(OnClickPresentButton);
            configButton.SetListener(OnClickConfigButton);
            catalogButton.SetListener(CatalogScene.Load);
            achievementButton.SetListener(OnClickAchievementButton);
            friendButton.SetListener(FriendScene.Load);
            itemButton.SetListener(ItemScene.Load);
            chatButton.SetListener(ChatScene.Load);
            loginBonusButton.SetListener(OnClickLoginBonusButton);
            nextAchievementButton.SetInteractable(!vo.player.next_achievement.IsNull());
            nextAchievementButton.SetListener(OnClickNextAchievementButton);
            nextAchievementBalloon.Init(sceneAssets, UpdateNextAchievement);
            bannerView.Show(vo.banner, bannerImageTexture);

            UpdateButtons();

            // Every path ends in FadeIn. A player who has finished the tutorial but has not yet
            // visited home first sees the home help view, and the fade starts when it closes.
            if (!App.core.player.IsTutorialFinished)
            {
                StartCoroutine(FadeIn());
            }
            else if (!App.core.player.HasVisited(AppConst.SceneType.Home))
            {
                App.layer.tutorial.ShowHelpView(AppConst.SceneType.Home, () =>
                {
                    StartCoroutine(FadeIn());
                });
            }
            else
            {
                StartCoroutine(FadeIn());
            }

            // Event items go through UpdateEventItemInfo, which loads their icons again before
            // showing them.
            ShowNavi(vo.navi);
            eventItemsView.Init(sceneAssets);
            UpdateEventItemInfo(vo.event_items);
        }

        void UpdateEventItemInfo(List<ItemVO> eventItems)
        {
            // Also passed to PresentWindow, so receiving presents can change the event items;
            // their icons are loaded before the slots are refilled.
            StartCoroutine(LoadEventItemAssetsInternal(eventItems, eventItemsView.ShowEventItems));
        }

        public override void Dispose()
        {
            bgPrefab = null;
            base.Dispose();
        }

        /// <summary>
        /// Story flags control which buttons can be pressed, and notification flags switch the
        /// alert badges. This reruns after windows close and after achievement updates, so the
        /// screen follows the player's current state.
        /// </summary>
        void UpdateButtons()
        {
            playerInfo.Toggle(App.core.player.story.profile_button);
            infoButton.SetInteractable(App.core.player.story.info_button);
            presentButton.SetInteractable(App.core.player.story.present_button);
            configButton.SetInteractable(App.core.player.story.config_button);
            catalogButton.SetInteractable(App.core.player.story.catalog_button);
            achievementButton.SetInteractable(App.core.player.story.achievement_button);
            itemButton.SetInteractable(App.core.player.story.item_button);
            loginBonusButton.SetInteractable(App.core.player.story.login_bonus_button);
            friendButton.SetInteractable(App.core.player.story.friend_button);
            chatButton.SetInteractable(App.core.player.story.chat_button);
            nextAchievementButton.SetInteractable(App.core.player.story.achievement_button);

            presentAlert.SetActive(App.core.player.notification.present);
            achievementAlert.SetActive(App.core.player.notification.achievement);
            friendAlert.SetActive(App.core.player.notification.friend_approval);
            chatAlert.SetActive(App.core.player.notification.unread_chat_group);
        }

        /// <summary>
        /// Called at the start of FadeOut so the bottom buttons cannot be pressed while the scene
        /// fades out.
        /// </summary>
        void DeactivateBottomButtons()
        {
            itemButton.SetInteractable(false);
            loginBonusButton.SetInteractable(false);
            friendButton.SetInteractable(false);
            chatButton.SetInteractable(false);
            nextAchievementButton.SetInteractable(false);
        }

        public override IEnumerator FadeIn()
        {
            // When the login bonus button is unlocked, the loading overlay is hidden and any
            // pending login bonus is received and shown before the menus, header and fade run.
            if (App.core.player.story.login_bonus_button)
            {
                App.layer.modal.HideLoading();
                yield return loginBonusReceiver.ReceiveIfNeeded(sceneAssets);
            }
            App.layer.menu.ShowHomeMenu();
            App.layer.header.Show(true, true, true, true);
            if (App.core.player.story.achievement_button)
            {
                nextAchievementBalloon.Show(vo.player.next_achievement);
            }
            App.layer.background.Hide();
            yield return fader.FadeIn();
            // After the fade, a game alert flag on the player opens a confirm window with the
            // response's alert message, and that window simply closes itself.
            if (App.core.player.game_alert.display)
            {
                App.layer.modal.OpenConfirmWindow("運営からのお知らせ", vo.game_alert.message, w => w.Close());
            }
        }

        public override IEnumerator FadeOut()
        {
            DeactivateBottomButtons();
            // Only backgrounds whose prefab carries an Animator play a fade-out; the background
            // layer is shown before the scene fader runs.
            var bgAnim = bgPrefab.GetComponent<Animator>();
            if (bgAnim != null)
            {
                bgAnim.Play("FadeOut");
            }
            App.layer.background.Show();
            yield return fader.FadeOut();
        }

        void ShowNavi(NpcVO vo)
        {
            // Any previous navigator is removed before the new illustration is added, so only one
            // navigator is shown.
            navi.RemoveAll();
            var naviPrefab = navi.AddPrefab(sceneAssets.Find<GameObject>(vo.illustration_path));
            var renderer = naviPrefab.AddComponent<IllustrationView>();
            renderer.Init();
            renderer.ShowHome();
            renderer.SetNpcVoice(vo.home_voices);
            renderer.SetActive(true);
        }

        public void OnClickInfoButton()
        {
            // infoButton gets no listener in InitVO; this handler checks the story flag itself
            // before opening the information page.
            if (App.core.player.story.info_button)
            {
                App.OpenURL(URLUtil.GetInformation());
            }
        }

        void OnClickPresentButton()
        {
            Core.App.layer.modal.ShowLoading();
            // The scene's Animator hides the character while the window is open. The close
            // callback refreshes buttons and shows the character again, and the last argument
            // receives updated event items.
            var animator = GetComponent<Animator>();
            animator.Play("CharHide");
            var window = BaseWindow.BuildFromPrefab<PresentWindow>(presentWindowPrefab);
            window.Open(sceneAssets, () =>
            {
                UpdateButtons();
                animator.Play("CharShow");
            }, UpdateEventItemInfo);
        }

        void OnClickConfigButton()
        {
            Core.App.layer.modal.ShowLoading();
            var animator = GetComponent<Animator>();
            animator.Play("CharHide");
            var window = BaseWindow.BuildFromPrefab<SystemConfigWindow>(systemConfigWindowPrefab);
            window.Open(() =>
            {
                animator.Play("CharShow");
            });
        }

        void OnClickAchievementButton()
        {
            Core.App.layer.modal.ShowLoading();
            var animator = GetComponent<Animator>();
            animator.Play("CharHide");
            var window = BaseWindow.BuildFromPrefab<AchievementWindow>(achievementWindowPrefab);
            // Passing UpdateNextAchievement lets the window push a new next achievement into the
            // balloon while it is open.
            window.Open(sceneAssets, UpdateNextAchievement, () =>
            {
                UpdateButtons();
                animator.Play("CharShow");
            });
        }

        void OnClickLoginBonusButton()
        {
            Core.App.layer.modal.ShowLoading();
            var window = BaseWindow.BuildFromPrefab<LoginBonusWindow>(loginBonusWindowPrefab);
            window.Open(sceneAssets);
        }

        void OnClickNextAchievementButton()
        {
            // Uses the achievement held in vo, which UpdateNextAchievement keeps current.
            nextAchievementBalloon.Toggle(vo.player.next_achievement);
        }

        void UpdateNextAchievement(AchievementVO vo)
        {
            // Overwrites the stored response so later balloon toggles use the new achievement,
            // then refreshes the balloon and buttons.
            this.vo.player.next_achievement = vo;
            nextAchievementBalloon.UpdateData(vo);
            UpdateButtons();
        }
    }
}
