/*
 * Runs the catalog screen, which has three tabs: units, stories and enemies. Each tab asks the
 * catalog proxy for its data, then hands the result to CatalogSceneAssetsManager. That manager
 * calls a Set…State method, which fills the view and sets readyToShow. ChangeState waits on that
 * flag before it shows the tab. The unit and enemy detail pages skip ChangeState and write
 * stateType directly, and OnClickBackButton reads that field to decide what "back" means. Detail
 * responses are cached per code, and a successful enemy reward claim evicts that enemy's entry so
 * the next open fetches fresh data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Scenes.Dungeon;
using Scenes.Home;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Catalog {
    public class CatalogScene : BaseScene {
        /// <summary>
        /// None is the default value of stateType, so the first ChangeState(Unit) is not skipped by
        /// the same-state check. UnitDetail, EnemyDetail and StoryRegionSelect are only assigned
        /// directly and are never passed to ChangeState.
        /// </summary>
        enum StateType {
            None,
            Unit,
            UnitDetail,
            Story,
            StoryRegionSelect,
            Enemy,
            EnemyDetail,
        }

        const string Title = "図録";
        const string Description = "";

        [SerializeField] GameObject screenArea;

        [SerializeField] Toggle unitCatalogButton;
        [SerializeField] Toggle storyCatalogButton;
        [SerializeField] Toggle enemyCatalogButton;

        [SerializeField] UnitCatalogView unitCatalogView;
        [SerializeField] StoryCatalogView storyCatalogView;
        [SerializeField] EnemyCatalogView enemyCatalogView;

        [SerializeField] Image detailBg;
        [SerializeField] CatalogUnitDetailView unitDetailView;
        [SerializeField] CatalogEnemyDetailView enemyDetailView;
        [SerializeField] Sprite unitDetailBgImage;
        [SerializeField] Sprite enemyDetailBgImage;

        [SerializeField] Animator makimono;
        [SerializeField] Image makimonoBg;

        /// <summary>
        /// This is the state the back button acts on. It can run ahead of the screen: the detail
        /// loaders set it before their data has arrived.
        /// </summary>
        CatalogScene.StateType stateType;

        List<RegionVO> availableRegions = new List<RegionVO>();
        /// <summary>
        /// These are cached unit detail responses, looked up by unit.code in LoadUnitDetail. This
        /// class only ever adds to the list.
        /// </summary>
        List<CatalogUnitResVO> unitDetails = new List<CatalogUnitResVO>();
        /// <summary>
        /// These are cached enemy detail responses, looked up by catalog.enemy_unit.code.
        /// RewardDefeatItem removes the entry for an enemy so its next detail open refetches it.
        /// </summary>
        List<CatalogEnemyResVO> enemyDetails = new List<CatalogEnemyResVO>();

        /// <summary>
        /// RewardDefeatItem sets this after a claim. HideEnemyDetailState uses it to refresh the
        /// enemy list once, after the detail page closes, and then resets it.
        /// </summary>
        bool updateCatalogEnemies = false;

        /// <summary>
        /// 現在表示している敵のリージョン
        /// </summary>
        RegionVO selectedRegion;

        /// <summary>
        /// This calls GetComponent on every access rather than storing the result.
        /// </summary>
        CatalogSceneAssetsManager assetsManager { get { return GetComponent<CatalogSceneAssetsManager>(); } }

        Animator animator { get { return GetComponent<Animator>(); } }

        /// <summary>
        /// Init creates this only when it is missing. Anything that plays a sound must wait until
        /// Init has run.
        /// </summary>
        public CriAtomSource criSource { get; private set; }

        // 全てのアセットとデータの準備が終わった.
        public bool readyToShow { get; private set; }

        public static void Load() {
            LoadWithVO();
        }

        // シーンとデータを一緒に読みます.
        public static void LoadWithVO() {
            // All other scenes are removed. The callback casts the loaded scene and starts the
            // data load.
            LoadScene("Catalog", (baseScene) => {
                CatalogScene scene = baseScene as CatalogScene;
                scene.LoadAssets();
            }, SceneMode.RemoveAllScenes);
        }

        // シーンに必要なアセットを読む.
        public void LoadAssets() {
            App.layer.modal.ShowLoading(1.4f); // アセットロードに行くまでの間

            // The region list is fetched first because Init passes it to the enemy view. On
            // success the first region becomes the current one.
            App.proxy.catalog.GetRegionList()
            .Done((CatalogRegionResVO vo) => {
                availableRegions = vo.regions;
                // The response must contain at least one region for this index to work.
                selectedRegion = vo.regions[0];
                Init();
                App.layer.modal.HideLoading();
            }).Catch(ShowError);
        }

        public void Init() {
            SetCommonCamera();

            // The handlers only act when a toggle turns on, so the toggle that turns off in the
            // same group does not start a second transition.
            unitCatalogButton.SetListener((v) => {
                if (v) {
                    StartCoroutine(ChangeState(StateType.Unit));
                }
            });
            storyCatalogButton.SetListener((v) => {
                if (v) {
                    StartCoroutine(ChangeState(StateType.Story));
                }
            });
            enemyCatalogButton.SetListener((v) => {
                if (v) {
                    StartCoroutine(ChangeState(StateType.Enemy));
                }
            });

            // This guard stops a second audio component being added if Init runs again.
            if (criSource == null) {
                criSource = this.gameObject.AddComponent<CriAtomSource>();
                criSource.cueSheet = "se_system";
                criSource.playOnStart = false;
                criSource.loop = false;
            }

            storyCatalogView.Init(this);
            enemyCatalogView.Init(this, availableRegions);
            unitDetailView.Init(this, LoadUnitDetail);
            enemyDetailView.Init(this, LoadEnemyDetail);
            enemyDetailView.SetToggleEvents();

            makimono.gameObject.SetActive(false);

            // Init only registers handlers and views. The unit tab is loaded and shown by this
            // coroutine before the scene fades in.
            StartCoroutine(StartPerformance());
        }

        IEnumerator StartPerformance() {
            // 初期状態に変更.
            yield return ChangeState(StateType.Unit);

            yield return FadeIn();
        }

        /// <summary>
        /// Shows one of the three tab states. A blank modal blocks input while the tab loads. The
        /// tab's loader starts asset loading, and its Set…State callback sets readyToShow. Only
        /// once both flags are true is the tab shown and the state recorded.
        /// </summary>
        IEnumerator ChangeState(StateType nextStateType) {
            // Pressing the toggle of the current tab does nothing.
            if (nextStateType == stateType) yield break;
            readyToShow = false;
            App.layer.modal.ShowBlankModal();
            HideAllContent();

            switch (nextStateType) {
                case StateType.Unit:
                    LoadUnit();
                    break;
                case StateType.Story:
                    LoadStory();
                    break;
                case StateType.Enemy:
                    LoadEnemy();
                    break;
            }

            while (!assetsManager.loadedAssets) yield return null;
            while (!readyToShow) yield return null;

            ShowState(nextStateType);
            App.layer.modal.HideLoading();

            // The state is recorded only after the tab is shown. During loading, the back button
            // still acts on the previous state.
            stateType = nextStateType;
            App.layer.modal.HideBlankModal();
        }

        void ShowState(StateType nextStateType) {
            switch (nextStateType) {
                case StateType.Unit:
                    ShowUnitState();
                    break;
                case StateType.Story:
                    ShowStoryState();
                    break;
                case StateType.Enemy:
                    ShowEnemyState();
                    break;
            }
        }

        void HideAllContent() {
            unitCatalogView.SetActive(false);
            enemyCatalogView.SetActive(false);
            storyCatalogView.SetActive(false);
            detailBg.SetActive(false);
        }

        /// <summary>
        /// On a top-level tab, back leaves for the home scene. From a detail page, it plays the
        /// close animation. From story region select, it reloads the story tab: Story differs from
        /// StoryRegionSelect, so ChangeState does not skip it.
        /// </summary>
        void OnClickBackButton() {
            switch (stateType) {
                case StateType.Unit:
                case StateType.Story:
                case StateType.Enemy:
                    HomeScene.Load();
                    break;
                case StateType.UnitDetail:
                    StartCoroutine(HideUnitDetailState());
                    break;
                case StateType.StoryRegionSelect:
                    StartCoroutine(ChangeState(StateType.Story));
                    break;
                case StateType.EnemyDetail:
                    StartCoroutine(HideEnemyDetailState());
                    break;
            }
        }

        public override IEnumerator FadeIn() {
            // The title bar's back action is wired here, so it exists only after the first
            // fade-in.
            ShowTitle(Title, String.Empty, OnClickBackButton);
            App.layer.menu.ShowMenuButton(Description);
            return fader.FadeIn();
        }

        public override IEnumerator FadeOut() {
            HideTitle();
            return fader.FadeOut(true);
        }

        #region StateType: Unit

        void ShowUnitState() {
            unitCatalogView.SetActive(true);
        }

        void LoadUnit() {
            // アセットロードに行くまでの間
            App.layer.modal.ShowLoading(1.4f);

            App.proxy.catalog.GetUnitsIndex()
            .Done((UnitCatalogVO vo) => {
                StartCoroutine(assetsManager.LoadUnitAssetsInternal(vo, SetUnitState));
            }).Catch(ShowError);
        }

        void SetUnitState(UnitCatalogVO vo) {
            // Units are sorted by code. The detail view gets only the codes whose get_flg is true,
            // so units not yet obtained can be listed but are left out of the detail view's code
            // list.
            var units = vo.units.OrderBy((u) => u.code).ToList();
            unitCatalogView.Init(units, sceneAssets, (int unitCode) => {
                LoadUnitDetail(unitCode);
            });

            var displayUnits = units.Where((unit) => unit.get_flg == true).Select((unit) => unit.code).ToList();
            unitDetailView.SetData(displayUnits, sceneAssets);

            readyToShow = true;
        }

        /// <summary>
        /// Opens a unit's detail page. It serves taps from the list and, through
        /// unitDetailView.Init, calls from the detail view. With playAnime false, the sound and the
        /// list-to-scroll transition are skipped and the page is swapped in place.
        /// </summary>
        public void LoadUnitDetail(int unitCode, bool playAnime = true) {
            readyToShow = false;

            // 音再生.
            if (playAnime) {
                criSource.Play(5);
            }

            // The state is set before any data arrives, so back already routes to
            // HideUnitDetailState while loading.
            stateType = StateType.UnitDetail;
            detailBg.sprite = unitDetailBgImage;
            makimonoBg.sprite = unitDetailBgImage;

            // 既に取得していたらそれを使う.
            var cachedUnitDetail = unitDetails.FirstOrDefault((unitDetail) => unitDetail.unit.code == unitCode);
            // A cached response still goes through the asset manager, so its assets are loaded
            // again if needed. Only the network request is skipped.
            if (cachedUnitDetail != null) {
                StartCoroutine(assetsManager.LoadUnitDetailAssetsInternal(cachedUnitDetail, (resVO) => {
                    StartCoroutine(ShowUnitDetailState(resVO, playAnime));
                }));
                return;
            }

            App.layer.modal.ShowLoading(1.4f); // アセットロードに行くまでの間

            App.proxy.catalog.GetUnitDetail(unitCode)
            .Done((vo) => {
                unitDetails.Add(vo);
                StartCoroutine(assetsManager.LoadUnitDetailAssetsInternal(vo, (resVO) => {
                    StartCoroutine(ShowUnitDetailState(resVO, playAnime));
                }));
            }).Catch(ShowError);
        }

        /// <summary>
        /// The one-frame yield after each Play gives the animator an update to enter the new state
        /// before WaitForAnimation checks it. The blank modal blocks taps for the length of the
        /// animation.
        /// </summary>
        IEnumerator ShowUnitDetailState(CatalogUnitResVO vo, bool playAnime = true) {
            HideHeaderBg();
            unitDetailView.ShowDetail(vo);

            if (playAnime) {
                App.layer.modal.ShowBlankModal();
                animator.Play("HideList", 0, 0f);
                yield return null;
                yield return new WaitForAnimation(animator);
                makimono.gameObject.SetActive(true);
                makimono.Play("Start", 0, 0f);
                yield return null;
                yield return new WaitForAnimation(makimono);
                App.layer.modal.HideBlankModal();
            }

            // These steps run whether or not the animation played. HideLoading here also closes
            // the loading indicator opened by LoadUnitDetail.
            detailBg.SetActive(true);
            makimono.gameObject.SetActive(false);

            unitDetailView.gameObject.SetActive(true);
            unitDetailView.ShowArrowButton();
            App.layer.modal.HideLoading();
            readyToShow = true;
        }

        /// <summary>
        /// This reverses ShowUnitDetailState. The state goes back to Unit first, then the detail
        /// view is hidden and cleared behind the scroll's End animation, then the list animates
        /// back in.
        /// </summary>
        IEnumerator HideUnitDetailState() {
            stateType = StateType.Unit;
            App.layer.modal.ShowBlankModal();

            unitDetailView.HideArrowButton();

            makimono.gameObject.SetActive(true);
            detailBg.SetActive(false);
            unitDetailView.gameObject.SetActive(false);
            unitDetailView.Clear();
            makimono.Play("End", 0, 0f);
            yield return null;
            yield return new WaitForAnimation(makimono);
            makimono.gameObject.SetActive(false);

            animator.Play("ShowList", 0, 0f);
            yield return null;
            yield return new WaitForAnimation(animator);
            ShowHeaderBg();
            App.layer.modal.HideBlankModal();
        }

        #endregion

        #region StateType: Story

        void ShowStoryState() {
            storyCatalogView.SetActive(true);
        }

        void LoadStory() {
            // アセットロードに行くまでの間
            App.layer.modal.ShowLoading(1.4f);

            App.proxy.catalog.GetMainStories()
            .Done((CatalogStoryResVO vo) => {
                StartCoroutine(assetsManager.LoadStoryAssetsInternal(vo, SetStoryState));
            }).Catch(ShowError);
        }

        void SetStoryState(CatalogStoryResVO vo) {
            // readyToShow is set here so the waiting ChangeState can show the story tab.
            storyCatalogView.Show(vo);
            readyToShow = true;
        }

        /// <summary>
        /// Loads event stories without touching readyToShow. The caller's onFinish receives the
        /// result and is responsible for showing it.
        /// </summary>
        public void LoadEventStory(UnityAction<CatalogStoryResVO> onFinish) {
            App.layer.modal.ShowLoading(1.4f); // アセットロードに行くまでの間

            App.proxy.catalog.GetEventStories()
            .Done((CatalogStoryResVO vo) => {
                StartCoroutine(assetsManager.LoadStoryAssetsInternal(vo, onFinish));
            }).Catch(ShowError);
        }

        /// <summary>
        /// These only move the back-button target and change nothing on screen, so the story view
        /// can enter and leave region select without a ChangeState reload.
        /// </summary>
        public void ForceChangeStoryRegionSelect() {
            stateType = StateType.StoryRegionSelect;
        }

        public void ForceChangeStory() {
            stateType = StateType.Story;
        }

        /// <summary>
        /// Hides the catalog UI and menu button while a story plays. FinishStory restores both.
        /// </summary>
        public void StartStory() {
            screenArea.SetActive(false);
            App.layer.menu.HideMenuButton();
        }

        public void FinishStory() {
            screenArea.SetActive(true);
            App.layer.menu.ShowMenuButton(Description);
        }

        #endregion

        #region StateType: Enemy

        void ShowEnemyState() {
            enemyCatalogView.SetActive(true);
        }

        void LoadEnemy() {
            // アセットロードに行くまでの間
            App.layer.modal.ShowLoading(1.4f);

            // Uses selectedRegion, so the enemy tab reopens on the last region chosen through
            // LoadRegionEnemies.
            App.proxy.catalog.GetEnemiesIndex(selectedRegion.code)
            .Done((EnemyCatalogVO vo) => {
                StartCoroutine(assetsManager.LoadEnemyAssetsInternal(vo, SetEnemyState));
            }).Catch(ShowError);
        }

        void SetEnemyState(EnemyCatalogVO vo) {
            // 敵モンスターの図鑑ビュー
            var enemies = vo.catalogs.OrderBy((u) => u.code).ToList();

            enemyCatalogView.SetData(enemies, sceneAssets, (int enemyCode) => {
                LoadEnemyDetail(enemyCode);
            });

            enemyCatalogView.UpdateRegionRewardView(vo.region);

            // Only enemies with num above zero go to the detail view's code list.
            var displayCatalogs = enemies.Where((enemy) => enemy.num > 0).Select((enemy) => enemy.code).ToList();
            enemyDetailView.SetData(displayCatalogs, sceneAssets);

            readyToShow = true;
        }

        /// <summary>
        /// Switches the enemy list to another region. Unlike the tab path, it leaves readyToShow
        /// alone, closes the loading indicator itself, and hands vo.region to onFinish instead of
        /// calling UpdateRegionRewardView. The new region is stored before the request, so it stays
        /// current even if the request fails.
        /// </summary>
        public void LoadRegionEnemies(RegionVO region, UnityAction<RegionVO> onFinish) {
            selectedRegion = region;
            App.layer.modal.ShowLoading(1.4f); // アセットロードに行くまでの間

            App.proxy.catalog.GetEnemiesIndex(selectedRegion.code)
            .Done((EnemyCatalogVO vo) => {
                StartCoroutine(assetsManager.LoadEnemyAssetsInternal(vo, (_) => {
                    // 敵モンスターの図鑑ビュー
                    var enemies = vo.catalogs.OrderBy((u) => u.code).ToList();

                    enemyCatalogView.SetData(enemies, sceneAssets, (int enemyCode) => {
                        LoadEnemyDetail(enemyCode);
                    });

                    var displayCatalogs = enemies.Where((enemy) => enemy.num > 0).Select((enemy) => enemy.code).ToList();
                    enemyDetailView.SetData(displayCatalogs, sceneAssets);

                    onFinish(vo.region);
                    App.layer.modal.HideLoading();
                }));
            }).Catch(ShowError);
        }

        /// <summary>
        /// This mirrors LoadUnitDetail for enemies, using the enemy backgrounds and a cache keyed
        /// by the enemy unit's code.
        /// </summary>
        public void LoadEnemyDetail(int enemyCode, bool playAnime = true) {
            readyToShow = false;

            // 音再生.
            if (playAnime) {
                criSource.Play(5);
            }

            stateType = StateType.EnemyDetail;
            detailBg.sprite = enemyDetailBgImage;
            makimonoBg.sprite = enemyDetailBgImage;

            // 既に取得していたらそれを使う.
            var cachedEnemyDetail = enemyDetails.FirstOrDefault((enemyDetail) => enemyDetail.catalog.enemy_unit.code == enemyCode);
            if (cachedEnemyDetail != null) {
                StartCoroutine(assetsManager.LoadEnemyDetailAssetsInternal(cachedEnemyDetail, (resVO) => {
                    StartCoroutine(ShowEnemyDetailState(resVO, playAnime));
                }));
                return;
            }

            App.layer.modal.ShowLoading(1.4f); // アセットロードに行くまでの間

            App.proxy.catalog.GetEnemyDetail(enemyCode)
            .Done((vo) => {
                enemyDetails.Add(vo);
                StartCoroutine(assetsManager.LoadEnemyDetailAssetsInternal(vo, (resVO) => {
                    StartCoroutine(ShowEnemyDetailState(resVO, playAnime));
                }));
            }).Catch(ShowError);
        }

        /// <summary>
        /// The detail view receives only vo.catalog, not the whole response.
        /// </summary>
        IEnumerator ShowEnemyDetailState(CatalogEnemyResVO vo, bool playAnime = true) {
            HideHeaderBg();
            enemyDetailView.ShowDetail(vo.catalog);

            if (playAnime) {
                App.layer.modal.ShowBlankModal();
                animator.Play("HideList", 0, 0f);
                yield return null;
                yield return new WaitForAnimation(animator);
                makimono.gameObject.SetActive(true);
                makimono.Play("Start", 0, 0f);
                yield return null;
                yield return new WaitForAnimation(makimono);
                App.layer.modal.HideBlankModal();
            }

            detailBg.SetActive(true);
            makimono.gameObject.SetActive(false);

            enemyDetailView.gameObject.SetActive(true);
            enemyDetailView.ShowArrowButton();
            App.layer.modal.HideLoading();
            readyToShow = true;
        }

        IEnumerator HideEnemyDetailState() {
            stateType = StateType.Enemy;
            App.layer.modal.ShowBlankModal();

            enemyDetailView.HideArrowButton();

            makimono.gameObject.SetActive(true);
            detailBg.SetActive(false);
            enemyDetailView.gameObject.SetActive(false);
            enemyDetailView.Clear();
            makimono.Play("End", 0, 0f);
            yield return null;
            yield return new WaitForAnimation(makimono);
            makimono.gameObject.SetActive(false);

            // The refresh runs while the list is still hidden, before ShowList plays, so any
            // change happens off screen.
            if (updateCatalogEnemies) {
                enemyCatalogView.UpdateCatalogEnemies();
                updateCatalogEnemies = false;
            }

            animator.Play("ShowList", 0, 0f);
            yield return null;
            yield return new WaitForAnimation(animator);
            ShowHeaderBg();
            App.layer.modal.HideBlankModal();
        }

        /// <summary>
        /// Claims a per-enemy defeat reward. On success it shows a notice if a reward came back and
        /// drops the cached detail for that enemy. The open detail page is not redrawn here; the
        /// list refresh waits until HideEnemyDetailState runs.
        /// </summary>
        public void RewardDefeatItem(int enemyCode, int rewardCode) {
            criSource.Play((int)1);
            App.layer.modal.ShowLoading(1.4f); // ロードに行くまでの間

            App.proxy.catalog.RewardDefeatItem(enemyCode, rewardCode)
            .Done((vo) => {
                App.layer.modal.HideLoading();
                
                // 報酬メッセージ.
                RewardVO reward = vo.reward;
                if (reward != null) {
                    App.layer.modal.ShowNoticeMessage(reward.name.ToString() + "×" + reward.num.ToString() + "を入手しました。");
                }

                var catalogEnemyResVO = enemyDetails.FirstOrDefault((enemyDetail) => enemyDetail.catalog.enemy_unit.code == enemyCode);
                if (catalogEnemyResVO != null) {
                    enemyDetails.Remove(catalogEnemyResVO); // データ更新.
                    updateCatalogEnemies = true;
                }
            }).Catch(ShowError);
        }

        /// <summary>
        /// Claims a region completion reward and refreshes the enemy list at once. No cache entry
        /// is evicted.
        /// </summary>
        public void RewardRegionComplete(RegionVO region) {
            criSource.Play((int)1);
            App.layer.modal.ShowLoading(1.4f); // ロードに行くまでの間

            App.proxy.catalog.RewardRegionComplete(region.code)
            .Done((vo) => {
                // 報酬メッセージ.
                RewardVO reward = vo.reward;
                if (reward != null) {
                    App.layer.modal.ShowNoticeMessage(reward.name.ToString() + "×" + reward.num.ToString() + "を入手しました。");
                }

                enemyCatalogView.UpdateCatalogEnemies();
                App.layer.modal.HideLoading();

            }).Catch(ShowError);
        }

        #endregion
        public void OnClickDungeonCell(DungeonVO vo) {
            // Stamina is checked before availability. A dungeon that fails both checks shows only
            // the stamina notice: for example, stamina 10 against a cost of 15 stops here.
            if (App.core.player.stamina.stamina < vo.stamina) {
                App.layer.modal.ShowNoticeMessage("AP不足の為挑戦できません。");
                return;
            }

            if (!vo.available_flg) {
                App.layer.modal.ShowNoticeMessage("現在挑戦することができません。");
                return;
            }

            criSource.Play((int)1);
            // 凸でダンジョンに行く.
            DungeonScene.LoadDirectDungeon(vo);
        }

    }
}
