/*
 * Drives the profile screen. A static entry fetches the profile, the stamp list and the title list
 * one after another, then loads the scene. A coroutine then loads only the sprites not yet loaded
 * into sceneAssets, and after that Init sets up the tab views. Init has to run after that loading,
 * because the child views look their icons up in sceneAssets. The title change and stamp edit
 * views replace the main profile and deck/greeting views while the header's back action points at
 * closing them. Viewing another player's profile saves the current one so the back action can
 * reload it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Core.VO;
using Core;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Profile;
using Shared.Modal;

namespace Scenes.Profile
{
    /// <summary>
    /// Scene controller that the child views call back into for server requests; it holds the
    /// loaded VOs and, per sprite kind, the names already loaded.
    /// </summary>
    public class ProfileScene : BaseScene
    {
        [SerializeField] GameObject profileView;
        [SerializeField] Toggle deckTabToggle;
        [SerializeField] Toggle greetingTabToggle;
        [SerializeField] ProfileTabView profileTabView;
        [SerializeField] GreetingTabView greetingTabView;
        [SerializeField] DeckThumbnailView deckView;
        [SerializeField] TitleChangeView titleChangeView;
        [SerializeField] StampEditView stampEditView;

        /// <summary>
        /// Header text shown in every state of this scene; only the subtitle and back action
        /// change.
        /// </summary>
        private const string PageTitle = "プロフィール";
        private const string PageDescription = "";

        [HideInInspector]public StampsVO stampsVO;
        private TitlesVO titlesVO;
        private ProfileVO profileVO;
        private Action onClickBackButton;

        /// <summary>
        /// Names already requested from each bundle during this scene's life. CreateUnloadAssets
        /// appends to them, so a later LoadAssets (for example after LoadOtherProfile) skips these
        /// names.
        /// </summary>
        List<string> loadedStampIconNames = new List<string>();
        List<string> loadedTitleIconNames = new List<string>();
        List<string> loadedUnitFaceNames = new List<string>();

        /// <summary>
        /// Saved by LoadOtherProfile so ShowMyProfileScene can restore the viewer's own profile and
        /// the original back action.
        /// </summary>
        ProfileVO myProfileVO;
        Action oldOnClickBackButton;

        /// <summary>
        /// Sound source that Init creates only while it is null; it is handed to the title change
        /// view and played after a stamp greeting is sent.
        /// </summary>
        private CriAtomSource cri;
        /// <summary>
        /// Chains three requests, each started only after the previous one succeeds: the profile of
        /// id, then stamps, then titles. LoadWithVO runs only when all three succeed, and a failure
        /// at any step goes to ShowError.
        /// </summary>
        public static void Load(int id, Action onClickBackButton = null, SceneMode sceneMode = SceneMode.RemoveAllScenes)
        {
            App.layer.modal.ShowLoading();
            App.proxy.profile.Profile(id).Done(profileVO => {
                App.proxy.profile.Stamps().Done(stampsVO => {
                    App.proxy.profile.Titles().Done(titlesVO => {
                        LoadWithVO(profileVO, stampsVO, titlesVO, onClickBackButton, sceneMode);
                    }).Catch(ShowError);
                }).Catch(ShowError);
            }).Catch(ShowError);
        }
        /// <summary>
        /// Error path for calls made after the scene exists. It clears the loading and blank modals
        /// and hides the copy button while the confirm window is open, then shows the button again
        /// when the window is closed.
        /// </summary>
        private void ShowErrorMsg(Exception e)
        {
            HideCopyButton();
            App.layer.modal.HideLoading();
            App.layer.modal.HideBlankModal();
            App.layer.modal.OpenConfirmWindow("エラー", e.Message, window =>
           {
               window.Close();
               ShowCopyButton();
           });
        }

        /// <summary>
        /// Loads the scene by name, then starts asset loading on the scene object passed back. The
        /// cast yields null if that object is not a ProfileScene.
        /// </summary>
        public static void LoadWithVO(ProfileVO profileVO, StampsVO stampsVO, TitlesVO titlesVO, Action onClickBackButton, SceneMode sceneMode)
        {
            LoadScene("Profile", baseScene =>
            {
                var scene = baseScene as ProfileScene;
                App.layer.modal.ShowLoading();
                scene.StartCoroutine(scene.LoadAssets(profileVO, stampsVO, titlesVO, onClickBackButton));
                
            }, sceneMode);
        }

        /// <summary>
        /// Loads three sprite groups, waiting on each bundle in turn, then calls Init. Stamp icons
        /// come from stamp greetings plus the owned stamps. Title icons come from the shown player,
        /// the local player and every greeting sender, plus all owned titles on one's own profile
        /// only. Face icons come from the deck units. Each list passes through CreateUnloadAssets,
        /// so repeated calls fetch only new names, and a bundle load is skipped when nothing is
        /// new.
        /// </summary>
        public System.Collections.IEnumerator LoadAssets(ProfileVO profileVO, StampsVO stampsVO, TitlesVO titlesVO, Action onClickBackButton = null)
        {
            var stampIconNames = profileVO.greetings.Where(greeting => greeting.isStamp).Select(greeting => greeting.stamp.path).ToList();
            stampIconNames.AddRange(stampsVO.stamps.Select(stamp => stamp.path));
            stampIconNames = CreateUnloadAssets(stampIconNames.Distinct().ToList(), loadedStampIconNames);
            if (0 < stampIconNames.Count) yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.stamp, stampIconNames.Distinct().ToList(), typeof(Sprite));

            var titleIconNames = new List<string>();
            titleIconNames.Add(profileVO.player.title.icon_path);
            titleIconNames.Add(App.core.player.title.icon_path);
            titleIconNames.AddRange(profileVO.greetings.Select(greeting => greeting.sender.title.icon_path).ToList());
            //自分のプロフィールでのみ
            if (App.core.player.id == profileVO.player.id)
            {
                titleIconNames.AddRange(titlesVO.titles.Select(title => title.icon_path).ToList());
            }
            titleIconNames = CreateUnloadAssets(titleIconNames.Distinct().ToList(), loadedTitleIconNames);
            if (0 < titleIconNames.Count) yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.title_icon, titleIconNames.Distinct().ToList(), typeof(Sprite));

            var unitFaceNames = profileVO.deck.units.Select(u => u.face_icon_path).Distinct().ToList();
            unitFaceNames = CreateUnloadAssets(unitFaceNames.Distinct().ToList(), loadedUnitFaceNames);
            if (0 < unitFaceNames.Count) yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_face_icon, unitFaceNames, typeof(Sprite));

            Init(profileVO, stampsVO, titlesVO, onClickBackButton);
        }
        /// <summary>
        /// Returns the entries of targetList that are not in loadedList, in order, and adds them to
        /// loadedList as it goes, so they count as loaded before the bundle load has finished.
        /// Example: target [a, b, c] with loaded [b] returns [a, c], and loaded becomes [b, a, c].
        /// The callers pass lists that have already been through Distinct.
        /// </summary>
        List<string> CreateUnloadAssets(List<string> targetList, List<string> loadedList)
        {
            var unLoadList = new List<string>();
            foreach(var path in targetList)
            {
                var isAlreadyLoaded = loadedList.Any(name => name == path);
                if(!isAlreadyLoaded)
                {
                    unLoadList.Add(path);
                    loadedList.Add(path);
                }
            }
            return unLoadList;
        }

        /// <summary>
        /// Runs after every LoadAssets, so it can run several times on one scene. The sound source
        /// is created only when cri is null, but the listeners, VOs and child views are set up
        /// again on each call. The deck tab starts selected.
        /// </summary>
        public void Init(ProfileVO profileVO, StampsVO stampsVO, TitlesVO titlesVO, Action onClickBackButton)
        {
            if (cri == null)
            {
                cri = gameObject.AddComponent<CriAtomSource>();
                cri.cueSheet = "se_system";

                cri.playOnStart = false;
                cri.loop = false;
            }
            this.onClickBackButton = onClickBackButton;
            SetCommonCamera();
            this.stampsVO = stampsVO;
            this.titlesVO = titlesVO;
            this.profileVO = profileVO;
            // The header back button leaves the scene through BackToPreviousScene; the sub-views
            // point it elsewhere while they are open.
            ShowTitle(PageTitle, string.Empty, BackToPreviousScene);
            deckTabToggle.isOn = true;
            deckTabToggle.SetListener(_ => ShowDeckTab());
            profileTabView.Init(profileVO, sceneAssets);
            ShowProfileView();
            deckView.Init(profileVO.deck, sceneAssets);
            greetingTabToggle.isOn = false;
            greetingTabToggle.SetListener(_ => ShowGreetingTab());
            greetingTabView.Init(profileVO.greetings, sceneAssets, profileVO.player.id);
            // Turns on both tab toggles and shows whichever tab's toggle is on, which is the deck
            // tab at this point.
            ShowDeckAndGreetingView();

            StartCoroutine(FadeIn());
        }
        void ShowDeckTab()
        {
            deckView.Show();
            greetingTabView.Hide();
            OnToggle();
        }
        void ShowGreetingTab()
        {
            deckView.Hide();
            greetingTabView.Show();
            OnToggle();
        }
        /// <summary>
        /// Colours each tab's Label image: white for the toggle that is on, and a fixed hex colour
        /// for the other one.
        /// </summary>
        void OnToggle()
        {
            var toggles = new List<Toggle>() { deckTabToggle, greetingTabToggle };
            foreach(var t in toggles)
            {
                if (t.isOn)
                {
                    t.gameObject.FindDeep<Image>("Label").color = Color.white;
                }
                else
                {
                    t.gameObject.FindDeep<Image>("Label").color = 0x323232FFu.ToColor();
                }                    
            }
        }
        //プロフィールビュー取得/非取得
        void ShowProfileView()
        {
            profileView.SetActive(true);
            profileTabView.Show();
        }
        void ShowDeckAndGreetingView()
        {
            deckTabToggle.gameObject.SetActive(true);
            greetingTabToggle.gameObject.SetActive(true);
            // Keeps the tab that was selected before a sub-view was opened.
            if (deckTabToggle.isOn)
                ShowDeckTab();
            else
                ShowGreetingTab();
        }
        void HideProfileView()
        {
            profileView.SetActive(false);
            profileTabView.Hide();
        }
        void HideDeckAndGreetingView()
        {
            deckView.Hide();
            greetingTabView.Hide();
            deckTabToggle.gameObject.SetActive(false);
            greetingTabToggle.gameObject.SetActive(false);
        }

        //称号変更
        public void ShowTitleChangeView()
        {
            // Both main views are hidden before the title change view is shown, and the back
            // button is pointed at closing that view instead of leaving the scene.
            HideProfileView();
            HideDeckAndGreetingView();

            ShowTitle(PageTitle, "称号変更", HideTitleChengeView);

            titleChangeView.Init(titlesVO, sceneAssets, cri);
            titleChangeView.Show();
        }
        /// <summary>
        /// Reverses ShowTitleChangeView: it restores the main views with their previous tab and the
        /// header's original back action.
        /// </summary>
        public void HideTitleChengeView()
        {
            titleChangeView.Hide();

            ShowProfileView();
            ShowDeckAndGreetingView();

            ShowTitle(PageTitle, string.Empty, BackToPreviousScene);
        }

        //スタンプ編集
        public void ShowStampEditView()
        {
            HideProfileView();
            HideDeckAndGreetingView();

            ShowTitle(PageTitle, "スタンプ編集", HideStampEditView);

            // Passes the stampsVO held here; SwapStamp hands its results only to the caller's
            // callback and does not store them in this field.
            stampEditView.Init(stampsVO, sceneAssets);
            stampEditView.Show();
        }
        public void HideStampEditView()
        {
            stampEditView.Hide();

            ShowProfileView();
            ShowDeckAndGreetingView();

            ShowTitle(PageTitle, string.Empty, BackToPreviousScene);
        }

        //ユーザー名を変更
        public void ChangeName(string newName, Action<ChangeNameResVO> onFinish)
        {
            // On success, the name returned by the server, not newName, is written to both the
            // shown profile and the local player before the callback runs.
            App.proxy.profile.ChangeName(newName).Done(vo =>
            {
                this.profileVO.player.name = vo.new_name;
                App.core.player.name = vo.new_name;
                onFinish(vo);
            }).Catch(ShowErrorMsg);
        }

        //プロフィールのコメントを変更
        public void ChangeComment(string newComment, Action<ChangeCommentResVO> onFinish)
        {
            App.proxy.profile.ChangeComment(newComment).Done(vo =>
            {
                this.profileVO.comment = vo.comment;
                onFinish(vo);
            }).Catch(ShowErrorMsg);
        }

        //称号変更
        public void ChangeTitle(TitleVO titleVO, Sprite icon)
        {
            // Only after the server accepts the change are the icon, the current title in
            // titlesVO, the shown profile and the local player updated, and then the title view
            // closes. On failure none of these change.
            App.proxy.profile.ChangeTitle(titleVO.id).Done(_ =>
            {
                profileTabView.ChangeTitleIcon(icon);
                titlesVO.title = titleVO;
                this.profileVO.player.title = titleVO;
                App.core.player.title = titleVO;

                HideTitleChengeView();
            }).Catch(ShowErrorMsg);
        }
        //スタンプを入れ替え
        public void SwapStamp(int stamp_id, int swap_itamp_id, Action<StampsVO> onFinish)
        {
            App.proxy.profile.SwapStamps(stamp_id, swap_itamp_id).Done(onFinish).Catch(ShowErrorMsg);
        }

        //申請を送る
        public void AddFriendApplication(int id)
        {
            // The request button is disabled only after the server accepts the application.
            App.proxy.friend.AddApplication(id).Done(() =>
            {
                profileTabView.DisableFriendRequestButton();
            }).Catch(ShowErrorMsg);
        }

        //メッセージ送信
        public void SendTextGreeting(int targetId, string greetingText, Action<GreetingVO> onFinish)
        {
            App.proxy.profile.SendTextGreeting(targetId, greetingText).Done(onFinish).Catch(ShowErrorMsg);
        }
        //スタンプ送信
        public void SendStampGreeting(StampVO stamp)
        {
            Debug.Log(stamp.stamp_code.ToString());
            // The greeting's target is read from the greeting tab view.
            var targetId = greetingTabView.profilePlayerId;
            App.proxy.profile.SendStampGreeting(targetId, stamp.stamp_code).Done(vo =>
            {
                greetingTabView.FinishSendGreeting(vo);
                // cri is null only if Init has not run; cue index 1 of the se_system sheet is
                // played.
                if (cri != null)
                {
                    cri.Play(1);
                }
                // The profile tab is shown again on both success and failure.
                profileTabView.Show();
            }).Catch(e =>
            {
                profileTabView.Show();
                ShowErrorMsg(e);
            });
        }
        public void HideStampView()
        {
            profileTabView.Show();
        }
        //メッセージ削除
        public void DeleteGreeting(int greeting_id, Action onFinishDeleted)
        {
            App.proxy.profile.DeleteGreeting(greeting_id).Done(_ =>
            {
                onFinishDeleted();
            }).Catch(ShowErrorMsg);
        }

        /// <summary>
        /// Without a back action from the caller, it falls back to the home scene.
        /// </summary>
        void BackToPreviousScene()
        {
            Debug.Log("onClickBackButton");
            if (onClickBackButton == null)
            {
                Debug.Log("onClickBackButton is null");
                Scenes.Home.HomeScene.Load();
            }
            else
            {
                Debug.Log("onClickBackButton is not null");
                onClickBackButton();
            }
        }

        /// <summary>
        /// Saves the current profile and back action, then loads the other profile. LoadAssets and
        /// Init run again with ShowMyProfileScene as the new back action, while the viewer's stamps
        /// and titles are reused. A second call overwrites the saved values with whatever profile
        /// is shown at that moment.
        /// </summary>
        public void LoadOtherProfile(int id)
        {
            myProfileVO = profileVO;
            oldOnClickBackButton = onClickBackButton;
            App.proxy.profile.Profile(id).Done(profileVO => {
                StartCoroutine(LoadAssets(profileVO, stampsVO, titlesVO, ShowMyProfileScene));
            }).Catch(ShowErrorMsg);
        }
        /// <summary>
        /// Reloads the saved profile with the original back action. Its sprite names are already in
        /// the loaded lists, so no bundle fetch is repeated for them.
        /// </summary>
        void ShowMyProfileScene()
        {
            StartCoroutine(LoadAssets(myProfileVO, stampsVO, titlesVO, oldOnClickBackButton));
        }
        public override void Dispose()
        {
            oldOnClickBackButton = null;
            base.Dispose();
        }
        public override System.Collections.IEnumerator FadeIn()
        {
            App.layer.menu.ShowMenuButton("Profile");
            yield return fader.FadeIn();
        }
        public override System.Collections.IEnumerator FadeOut()
        {
            App.layer.menu.ClearSceneName();
            profileTabView.Hide();
            HideTitle();
            yield return fader.FadeOut();
        }

        public void ShowCopyButton()
        {
            profileTabView.ShowCopyButton();
        }

        public void HideCopyButton()
        {
            profileTabView.HideCopyButton();
        }

        /// <summary>
        /// Lets other code find this scene: returns null unless the active scene is named Profile,
        /// and looks for the component on the first root object only.
        /// </summary>
        public static ProfileScene GetScene()
        {
            var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            if (scene.name != "Profile") return null;
            var root = scene.GetRootGameObjects().FirstOrDefault();
            return root == null ? null : root.GetComponent<ProfileScene>();
        }
    }
}
