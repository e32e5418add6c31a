/*
 * Drives the unit screen as a small state machine. There is a list state, plus detail, evolve,
 * compose, skin and custom states for one selected unit. Every switch goes through ChangeState,
 * which blocks input, hides content and lets LoadState fetch server data and assets. It then waits
 * on the assets manager's loadedAssets flag and on readyToShow, which each Set* callback raises
 * once its view is initialised, before ShowState reveals the new view. Swipes and left-panel
 * arrows step selectedUnitVO through the list's ordered units and reload the current state; evolve
 * and compose responses are cached in shared dictionaries on Core.App.core.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Events;
using UniRx;

using Core.VO;
using Scenes.Home;
using Scenes.Episode;
using Jalriren.Cri;
using Shared;


namespace Scenes.Unit
{
  public class UnitScene : BaseScene
  {
    public enum Direction
    {
      Right,
      Left
    }

    public enum StateType
    {
      None,
      Units,
      Detail,
      Evolve,
      Compose,
      Skin,
      Custom
    }

    [SerializeField] private GameObject unitsTopUI;

    [SerializeField] private GameObject customTopUI;
    [SerializeField] private GameObject unitsGO;

    [SerializeField] private UnitListUnitsView unitsView;

    [SerializeField] private UnitDetailView unitDetailView;

    [SerializeField] private UnitEvolveView unitEvolveView;

    [SerializeField] private UnitCustomView unitCustomView;

    [SerializeField] private UnitComposeView unitComposeView;

    [SerializeField] private UnitSkinView unitSkinView;

    [SerializeField] private UnitSceneLeftContentsView leftContentsView;

    [SerializeField] private GameObject composeNoticeGO;

    [SerializeField] private GameObject evolveNoticeGO;
    const string UnitsStateTitle = "式姫一覧";
    const string DetailStateTitle = "式姫詳細";
    const string EvolveStateTitle = "式姫覚醒";
    const string ComposeStateTitle = "式姫強化";
    const string CustomStateTitle = "式姫特訓";
    const string SkinStateTitle = "式姫外装";
    [HideInInspector]
    public UnitExpEnhancementsVO unitExpEnhancements;
    /// <summary>
    /// Cleared while a state change or unit-step animation runs and set again when it finishes; the
    /// swipe handlers check it, so swipes during a transition are ignored.
    /// </summary>
    [HideInInspector]
    public bool canSwipe;
    [HideInInspector]
    SwipeGesture swipeGesture;
    /// <summary>
    /// Handshake between a Load* call and the waiting loops: it is reset before loading, and set
    /// true by the matching Set* callback, or directly for the Units state and the max-evolve
    /// branch.
    /// </summary>
    [HideInInspector]
    bool readyToShow;
    /// <summary>
    /// The unit the detail-family states act on: set from a list tap, replaced by swipe stepping,
    /// and overwritten with the server's copy in SetUnitDetail and SetUnitCompose.
    /// </summary>
    [HideInInspector]
    UnitVO selectedUnitVO;

    /// <summary>
    /// Looked up with GetComponent on every access rather than stored, so the component has to stay
    /// on this GameObject.
    /// </summary>
    private UnitSceneAssetsManager assetsManager
    {
      get
      {
        return GetComponent<UnitSceneAssetsManager>();
      }
    }

    [HideInInspector]
    public CriAtomSource cri { get; private set; }

    [HideInInspector]
    public CriJingleHandler jingle { get; private set; }

    /// <summary>
    /// Holds the state that last finished showing; ChangeState assigns it only after the new view
    /// is shown, so during a transition it still names the previous state.
    /// </summary>
    private StateType stateType = StateType.None;
    public static void Load()
    {
      // Opens the loading modal that ChangeState closes once the list state is shown; a failed
      // request goes to ShowError instead of LoadWithVO.
      Core.App.layer.modal.ShowLoading(1.4f);
      Core.App.proxy.unit.Units()
        .Done(LoadWithVO)
        .Catch(ShowError);
    }

    public static void LoadWithVO(UnitsResVO vo)
    {
      // RemoveAllScenes replaces the other loaded scenes; the callback receives this scene's
      // instance and starts its asset loading with the same response.
      LoadScene("Unit", (BaseScene baseScene) =>
      {
        var scene = baseScene as UnitScene;
        scene.LoadAssets(vo);
      }, SceneMode.RemoveAllScenes);
    }

    public void LoadAssets(UnitsResVO vo)
    {
      // Init is passed as the completion callback of the asset coroutine, so views are set up only
      // after the assets are in place.
      StartCoroutine(assetsManager.LoadAssetsInternal(vo, Init));
    }

    public void Init(UnitsResVO vo)
    {
      // A repeated Init reuses the existing audio source, which is configured to neither autoplay
      // nor loop.
      if (cri == null)
      {
        cri = gameObject.AddComponent<CriAtomSource>();
        cri.cueSheet = "se_system";
        cri.playOnStart = false;
        cri.loop = false;
      }

      // Unlike the audio source, a new jingle handler component is added on every call.
      jingle = gameObject.AddComponent<CriJingleHandler>();

      swipeGesture = GetComponent<SwipeGesture>();
      if (swipeGesture == null)
      {
        swipeGesture = gameObject.AddComponent<SwipeGesture>();
      }
      // Swiping left steps to the next unit and swiping right to the previous one. Swipes are
      // ignored in the list or before any state is shown, while canSwipe is false, and while the
      // evolve view reports IsEvolved. Open evolve confirm and compose content windows are closed
      // before the step starts.
      swipeGesture.OnSwipeLeft.Subscribe(_ =>
      {
        if (canSwipe &&
          (!unitEvolveView.IsEvolved) &&
          (stateType != StateType.None) &&
          stateType != StateType.Units)
        {
          cri.Play(1);
          unitEvolveView.HideConfirmWindow();
          unitComposeView.HideContentsWindow();
          StartCoroutine(ChangeUnitDetailAnimation(Direction.Left));
        }
      });
      // Mirror of the left-swipe handler with the direction reversed.
      swipeGesture.OnSwipeRight.Subscribe(_ =>
      {
        if (canSwipe &&
          (!unitEvolveView.IsEvolved) &&
          (stateType != StateType.None) &&
          stateType != StateType.Units)
        {
          cri.Play(1);
          unitEvolveView.HideConfirmWindow();
          unitComposeView.HideContentsWindow();
          StartCoroutine(ChangeUnitDetailAnimation(Direction.Right));
        }
      });

      // The experience masters go to the app-wide core object, while the enhancements stay on this
      // scene for its views.
      Core.App.core.unitExpMasterVOs = vo.unit_exp_masters;
      unitExpEnhancements = vo.exp_enhancements;
      // The five callbacks map the left panel's buttons to compose, evolve, custom, skin and
      // detail; the last one lets its arrow buttons step units the same way swipes do.
      leftContentsView.Init(this,
        () => StartCoroutine(ChangeState(StateType.Compose)),
        () => StartCoroutine(ChangeState(StateType.Evolve)),
        () => StartCoroutine(ChangeState(StateType.Custom)),
        () => StartCoroutine(ChangeState(StateType.Skin)),
        () => StartCoroutine(ChangeState(StateType.Detail)),
        (UnitScene.Direction direction) => StartCoroutine(ChangeUnitDetailAnimation(direction)));

      // The tapped unit is recorded before switching to Detail, because LoadDetail reads
      // selectedUnitVO.
      unitsView.Init(vo, this, sceneAssets, (UnitVO unit) =>
      {
        selectedUnitVO = unit;
        StartCoroutine(ChangeState(StateType.Detail));
      });

      // Both coroutines start in the same frame; the list becomes ready at once because LoadState
      // sets readyToShow directly for Units.
      StartCoroutine(ChangeState(StateType.Units));
      StartCoroutine(FadeIn());
    }

    public override void Dispose()
    {
      readyToShow = false;
      selectedUnitVO = null;
      // Setting the caches to null is enough, because the GetLoaded* methods recreate them on next
      // use.
      Core.App.core.unitShowEvolveResVOs = null;
      Core.App.core.unitShowComposeResVOs = null;
      assetsManager.Dispose();

      base.Dispose();
    }

    public override IEnumerator FadeIn()
    {
      Core.App.layer.menu.ShowMenuButton("Unit");
      // The title bar's back button routes to OnClickBuckButton, whose effect depends on the
      // current state.
      ShowTitle(UnitsStateTitle, string.Empty, OnClickBuckButton);
      yield return fader.FadeIn();
    }

    public override IEnumerator FadeOut()
    {
      HideTitle();
      yield return fader.FadeOut(true);
    }

    /// <summary>
    /// Asking for the current state returns at once. Otherwise stateType still holds the old state
    /// while HideLeftContents and ShowLeftContents pick their animation, and it changes only after
    /// ShowState. The blank modal blocks touches for the whole sequence.
    /// </summary>
    IEnumerator ChangeState(StateType nextStateType)
    {
      if (nextStateType == stateType)
        yield break;

      this.canSwipe = false;
      this.readyToShow = false;
      Core.App.layer.modal.ShowBlankModal();
      yield return HideLeftContents(nextStateType);
      HideAllContent(nextStateType);
      LoadState(nextStateType);

      // Two gates: first the assets manager's loaded flag, then readyToShow, which the Set*
      // callback for nextStateType raises after the server response and its assets arrive.
      while (!assetsManager.loadedAssets)
      {
        yield return null;
      }

      while (!readyToShow)
      {
        yield return null;
      }

      ShowState(nextStateType);
      yield return ShowLeftContents(nextStateType);
      stateType = nextStateType;
      canSwipe = true;

      // Closes the loading modal opened by Load or by a Load* method, together with the blank
      // modal.
      Core.App.layer.modal.HideLoading();
      Core.App.layer.modal.HideBlankModal();
    }

    /// <summary>
    /// Plays the panel's entry animation only for Units to Detail; moving among the other unit
    /// states keeps the panel on screen without animating. This relies on stateType still holding
    /// the previous state.
    /// </summary>
    IEnumerator ShowLeftContents(StateType nextStateType)
    {
      var animator = GetComponent<Animator>();
      if (stateType == StateType.Units && nextStateType == StateType.Detail)
      {
        // Playing layer 0 from normalized time 0 restarts the clip; the extra frame lets the
        // Animator enter the new state before the wait begins.
        animator.Play("StartLeft", 0, 0);
        yield return null;
        yield return new WaitForAnimation(animator, 0, 1);
      }
    }

    /// <summary>
    /// Plays the exit animation only when the target is Units or None, the same condition under
    /// which HideAllContent deactivates the panel.
    /// </summary>
    IEnumerator HideLeftContents(StateType nextStateType)
    {
      var animator = GetComponent<Animator>();
      if (nextStateType == StateType.None || nextStateType == StateType.Units)
      {
        animator.Play("EndLeft", 0, 0);
        yield return null;
        yield return new WaitForAnimation(animator, 0, 1);
      }
    }

    /// <summary>
    /// Same play, skip-a-frame and wait pattern as the left-panel animations, on the ShowUI state.
    /// </summary>
    public IEnumerator ShowUI()
    {
      var animator = GetComponent<Animator>();
      animator.Play("ShowUI");
      yield return null;
      yield return new WaitForAnimation(animator, 0, 1);
    }

    public IEnumerator HideUI()
    {
      var animator = GetComponent<Animator>();
      animator.Play("HideUI");
      yield return null;
      yield return new WaitForAnimation(animator, 0, 1);
    }

    /// <summary>
    /// Starts the fetch for the target state without waiting; each branch ends asynchronously in a
    /// callback that sets readyToShow. Units needs no fetch, only Detail resets the left buttons,
    /// and None has no branch.
    /// </summary>
    void LoadState(StateType nextStateType)
    {
      switch (nextStateType)
      {
        case StateType.Units:
          readyToShow = true;
          break;
        case StateType.Detail:
          leftContentsView.SetDefaultLeftButtons();
          LoadDetail();
          break;
        case StateType.Evolve:
          LoadEvolve();
          break;
        case StateType.Compose:
          LoadCompose();
          break;
        case StateType.Skin:
          LoadSkin();
          break;
        case StateType.Custom:
          LoadCustom();
          break;
      }
    }

    void ShowState(StateType nextStateType)
    {
      switch (nextStateType)
      {
        case StateType.Units:
          ShowUnitsState();
          break;
        case StateType.Detail:
          ShowDetailState();
          break;
        case StateType.Evolve:
          ShowEvolveState();
          break;
        case StateType.Compose:
          ShowComposeState();
          break;
        case StateType.Skin:
          ShowSkinState();
          break;
        case StateType.Custom:
          ShowCustomState();
          break;
      }
    }

    void OnClickBuckButton()
    {
      // Back from the list leaves for the home scene, and back from any unit state returns to the
      // list; with stateType None nothing happens.
      switch (stateType)
      {
        case StateType.Units:
          HomeScene.Load();
          break;
        case StateType.Detail:
        case StateType.Evolve:
        case StateType.Compose:
        case StateType.Skin:
        case StateType.Custom:
          StartCoroutine(ChangeState(StateType.Units));
          break;
      }
    }

    /// <summary>
    /// Every content root is deactivated before the next Show method activates its own. The left
    /// panel stays active when the target is a unit state, which is why ShowLeftContents animates
    /// it only on entry from the list.
    /// </summary>
    void HideAllContent(StateType nextStateType)
    {
      unitsTopUI.SetActive(false);
      unitsGO.SetActive(false);
      if (nextStateType == StateType.Units || nextStateType == StateType.None)
      {
        leftContentsView.SetActive(false);
        leftContentsView.HideLeftButtons();
      }
      customTopUI.SetActive(false);
      unitDetailView.SetActive(false);
      unitEvolveView.SetActive(false);
      unitCustomView.SetActive(false);
      unitComposeView.SetActive(false);
      unitSkinView.SetActive(false);
      composeNoticeGO.SetActive(false);
      evolveNoticeGO.SetActive(false);
    }

    /// <summary>
    /// Copies only the avatar from the argument onto selectedUnitVO, then refreshes the left panel
    /// from selectedUnitVO, so a unit must already be selected.
    /// </summary>
    public void UpdateLeftContentUnitVO(UnitVO unitVO)
    {
      selectedUnitVO.avatar = unitVO.avatar;
      leftContentsView.UpdateUnitVO(selectedUnitVO);
    }

    public void UpdateAfterCustomUnitVO(UnitVO unitVO)
    {
      // Pushes the given unit to the left panel without changing selectedUnitVO.
      leftContentsView.UpdateUnitVO(unitVO);
      leftContentsView.SetCustomUnit(unitVO);
    }

    public void UpdateSelectUnitVO(UnitVO unitVO)
    {
      selectedUnitVO = unitVO;
    }

    /// <summary>
    /// Refetches the full list, reloads its assets and refreshes the list view; a non-None argument
    /// then forces that state. The parameter hides the stateType field inside this method.
    /// </summary>
    public void UpdateAllUnitVOs(StateType stateType = StateType.None)
    {
      Core.App.proxy.unit.Units()
        .Done(vo =>
        {
          StartCoroutine(assetsManager.LoadAssetsInternal(vo, (UnitsResVO resVO) =>
          {
            UpdateUnitStateInternal(resVO);
            Core.App.layer.modal.HideLoading();
            if (stateType != StateType.None)
            {
              ForceChangeState(stateType);
            }
          }));
        })
        .Catch(ShowError);
    }

    void UpdateUnitStateInternal(UnitsResVO vo)
    {
      unitsView.UpdateUnitVOs(vo.units);
      unitsView.UpdateDeckVO(vo.selected_deck);
      unitsView.UpdateList();
    }

    void ForceChangeState(StateType stateType)
    {
      // Dropping both caches makes the next evolve or compose load ask the server again.
      // ChangeState still exits early if the target equals the current state, and then only the
      // caches are cleared.
      Core.App.core.unitShowEvolveResVOs = null;
      Core.App.core.unitShowComposeResVOs = null;
      StartCoroutine(ChangeState(stateType));
    }

    void ShowUnitsState()
    {
      UpdateTitle(UnitsStateTitle);
      unitsTopUI.SetActive(true);
      unitsGO.SetActive(true);
      leftContentsView.DetaiArrowButtonActivate(false);
    }

    void ShowDetailState()
    {
      UpdateTitle(DetailStateTitle);
      leftContentsView.SetActive(true);
      leftContentsView.ShowLeftButtons();
      leftContentsView.ShowDetailArrowButton();
      unitDetailView.SetActive(true);
    }

    void LoadDetail()
    {
      Core.App.layer.modal.ShowLoading(1.4f);
      // The request uses selectedUnitVO's id, and SetUnitDetail runs only after the detail assets
      // have loaded.
      Core.App.proxy.unit.GetUnitDetailIndex(selectedUnitVO.id)
        .Done(vo =>
        {
          StartCoroutine(assetsManager.LoadDetailAssetInternal(vo, SetUnitDetail));
        })
        .Catch(ShowError);
    }

    void SetUnitDetail(UnitVO unitVO)
    {
      unitDetailView.Init(unitVO, OnClickEpisode);
      // selectedUnitVO becomes the server's copy before the left panel is refreshed from it, and
      // only then is the state marked ready.
      UpdateSelectUnitVO(unitVO);
      UpdateLeftContentUnitVO(selectedUnitVO);
      readyToShow = true;
    }

    IEnumerator ChangeUnitDetailAnimation(Direction direction)
    {
      // Swiping and the left panel buttons stay disabled for the whole slide-out, reload and
      // slide-in sequence.
      canSwipe = false;
      leftContentsView.ChangeButtonsActive(false);
      switch (direction)
      {
        case Direction.Right:
          yield return ChangeUnitDirectionRight();
          break;
        case Direction.Left:
          yield return ChangeUnitDirectionLeft();
          break;
      }

      leftContentsView.ChangeButtonsActive(true);
      canSwipe = true;
    }

    IEnumerator ChangeUnitDirectionRight()
    {
      var animator = GetComponent<Animator>();
      animator.Play("CurrentPageToLeft", 0, 0);
      yield return null;
      yield return new WaitForAnimation(animator, 0, 1);
      // Takes the unit before the current one in the list's order, wrapping around. With five
      // units, index 0 gives 4 and index 3 gives 2; an id that is not found leaves index 0.
      var beforeNum = 0;
      var unitVOs = unitsView.GetOrderedUnitVOs();
      for (var i = 0; i < unitVOs.Count; i++)
      {
        if (unitVOs[i].id == selectedUnitVO.id)
        {
          beforeNum = (i - 1) >= 0 ? i - 1 : unitVOs.Count - 1;
          break;
        }
      }
      selectedUnitVO = unitVOs[beforeNum];
      // Reloads the current state for the new unit while the old page is off screen.
      yield return ChangeUnitLoadAndSet();
      animator.Play("NextPageFromRight", 0, 0);
      yield return null;
      yield return new WaitForAnimation(animator, 0, 1);
    }

    IEnumerator ChangeUnitDirectionLeft()
    {
      var animator = GetComponent<Animator>();
      animator.Play("CurrentPageToRight", 0, 0);
      yield return null;
      yield return new WaitForAnimation(animator, 0, 1);
      // Takes the next unit, wrapping around. With five units, index 4 gives 0 and index 1 gives
      // 2; an id that is not found leaves index 0.
      var afterNum = 0;
      var unitVOs = unitsView.GetOrderedUnitVOs();
      for (var i = 0; i < unitVOs.Count; i++)
      {
        if (unitVOs[i].id == selectedUnitVO.id)
        {
          afterNum = (i + 1) < unitVOs.Count ? i + 1 : 0;
          break;
        }
      }
      selectedUnitVO = unitVOs[afterNum];
      yield return ChangeUnitLoadAndSet();
      animator.Play("NextPageFromLeft", 0, 0);
      yield return null;
      yield return new WaitForAnimation(animator, 0, 1);
    }

    IEnumerator ChangeUnitLoadAndSet()
    {
      // Same gating as ChangeState, but stateType is kept, so the current view is reloaded for the
      // new selectedUnitVO. Input is held off by canSwipe and the disabled left buttons rather
      // than a blank modal.
      readyToShow = false;
      LoadState(stateType);

      while (!assetsManager.loadedAssets)
      {
        yield return null;
      }

      while (!readyToShow)
      {
        yield return null;
      }

      ShowState(stateType);
      UpdateLeftContentUnitVO(selectedUnitVO);
      Core.App.layer.modal.HideLoading();
    }

    void OnClickEpisode(int code)
    {
      // The episode scene is loaded on top of this one with an empty completion callback, leaving
      // this scene's state as it is.
      EpisodeScene.Load(code, () => { }, SceneMode.Additional);
    }

    void ShowEvolveState()
    {
      UpdateTitle(EvolveStateTitle);
      leftContentsView.SetActive(true);
      leftContentsView.ShowLeftButtons();
      leftContentsView.ShowDetailArrowButton();
      unitEvolveView.SetActive(true);
      // At maximum evolution the evolve controls are hidden and the notice object is shown
      // instead.
      if (selectedUnitVO.IsMaxEvolve)
      {
        unitEvolveView.HideEvolveView();
        evolveNoticeGO.SetActive(true);
      }
      else
      {
        unitEvolveView.ShowEvolveView();
        evolveNoticeGO.SetActive(false);
      }
    }

    // NOTE : 最大に達している場合はデータをフォーカスし履歴には残さない
    // :      最大に達していない場合は履歴にデータを乗せて DataCache に残す
    void LoadEvolve()
    {
      Core.App.layer.modal.ShowLoading(1.4f);

      // This branch fetches on every entry and skips the cache. It sets readyToShow without
      // calling SetUnitEvolve, so the evolve view is not re-initialised, and ShowEvolveState hides
      // it.
      if (selectedUnitVO.IsMaxEvolve)
      {
        Core.App.proxy.unit.ShowEvolve(selectedUnitVO.id)
          .Done(vo =>
          {
            StartCoroutine(assetsManager.LoadEvolveAssetsInternal(vo, resVO =>
            {
              readyToShow = true;
            }));
          })
          .Catch(ShowError);
      }
      else
      {
        // The cache is keyed by unit id, then by rarity, so once the unit's rarity changes the
        // lookup misses and a fresh response is fetched.
        var unitShowEvolveResVO = GetLoadedUnitShowEvolveResVO(selectedUnitVO);
        // もしまだ覚醒データを参照していない
        if (unitShowEvolveResVO == null)
        {
          Core.App.proxy.unit.ShowEvolve(selectedUnitVO.id)
            .Done(vo =>
            {
              // Stored under the unit selected when the response arrives; this relies on the
              // lookup just before having created the outer dictionary.
              SetLoadedUnitShowEvolveResVO(selectedUnitVO, vo);
              StartCoroutine(assetsManager.LoadEvolveAssetsInternal(vo, SetUnitEvolve));
            })
            .Catch(ShowError);
        }
        else
        {
          StartCoroutine(assetsManager.LoadEvolveAssetsInternal(unitShowEvolveResVO, SetUnitEvolve));
        }
      }
    }

    void SetUnitEvolve(UnitShowEvolveResVO vo)
    {
      unitEvolveView.Init(this, vo, sceneAssets);
      readyToShow = true;
    }

    void ShowComposeState()
    {
      UpdateTitle(ComposeStateTitle);
      leftContentsView.SetActive(true);
      leftContentsView.ShowLeftButtons();
      leftContentsView.ShowDetailArrowButton();
      unitComposeView.SetActive(true);
      // At maximum level the compose item view is hidden and the notice object is shown.
      if (selectedUnitVO.IsMaxLevel)
      {
        composeNoticeGO.SetActive(true);
        unitComposeView.HideItemView();
      }
      else
      {
        composeNoticeGO.SetActive(false);
        unitComposeView.ShowItemView();
      }
    }

    void LoadCompose()
    {
      Core.App.layer.modal.ShowLoading(1.4f);
      // Keyed by unit id, then by level, so once the level changes the lookup misses and a new
      // request is made.
      var cachedVO = GetLoadedUnitShowComposeResVO(selectedUnitVO);
      if (cachedVO == null)
      {
        Core.App.proxy.unit.ShowCompose(selectedUnitVO.id)
          .Done(vo =>
          {
            SetLoadedUnitShowComposeResVO(selectedUnitVO, vo);
            StartCoroutine(assetsManager.LoadComposeInternal(vo, SetUnitCompose));
          })
          .Catch(ShowError);
      }
      else
      {
        StartCoroutine(assetsManager.LoadComposeInternal(cachedVO, SetUnitCompose));
      }
    }

    void SetUnitCompose(UnitShowComposeResVO vo)
    {
      unitComposeView.Init(this, vo, sceneAssets);
      // The selected unit is replaced with the copy carried in the compose response.
      UpdateSelectUnitVO(vo.unit);
      readyToShow = true;
    }

    void ShowSkinState()
    {
      UpdateTitle(SkinStateTitle);
      leftContentsView.SetActive(true);
      leftContentsView.ShowLeftButtons();
      leftContentsView.ShowDetailArrowButton();
      unitSkinView.SetActive(true);
    }

    void LoadSkin()
    {
      Core.App.layer.modal.ShowLoading(1.4f);
      // Skin data is fetched on every entry; unlike evolve and compose data it is not cached.
      Core.App.proxy.unit.ShowSkin(selectedUnitVO.id)
        .Done(vo =>
        {
          StartCoroutine(assetsManager.LoadSkinInternal(vo, SetUnitSkin));
        })
        .Catch(ShowError);
    }

    void SetUnitSkin(UnitShowSkinResVO vo)
    {
      unitSkinView.Init(this, vo, sceneAssets);
      readyToShow = true;
    }

    public void UpdateCharIllustration(string path)
    {
      leftContentsView.SetCharIllustration(path);
    }

    void ShowCustomState()
    {
      UpdateTitle(CustomStateTitle);
      leftContentsView.SetActive(true);
      leftContentsView.ShowLeftButtons();
      leftContentsView.HideDetailArrowButton();
      unitCustomView.SetActive(true);
      unitCustomView.StartCustomIconsAnimation();
      customTopUI.SetActive(true);
    }

    void LoadCustom()
    {
      Core.App.layer.modal.ShowLoading(1.4f);
      // Custom data is also fetched on every entry without caching.
      Core.App.proxy.unit.ShowCustom(selectedUnitVO.id)
        .Done(vo =>
        {
          StartCoroutine(assetsManager.LoadCustomInternal(vo, SetUnitCustom));
        })
        .Catch(ShowError);
    }

    void SetUnitCustom(UnitShowCustomResVO vo)
    {
      unitCustomView.Init(this, vo, sceneAssets);
      // The response's unit goes to the left panel, while selectedUnitVO is left unchanged.
      leftContentsView.SetCustomUnit(vo.unit);
      readyToShow = true;
    }

    public void SetLoadedUnitShowEvolveResVO(UnitVO unitVO, UnitShowEvolveResVO vo)
    {
      // The outer dictionary must already exist, since Dispose and ForceChangeState set it to
      // null.
      if (!Core.App.core.unitShowEvolveResVOs.ContainsKey(unitVO.id))
      {
        Core.App.core.unitShowEvolveResVOs.Add(unitVO.id, new System.Collections.Generic.Dictionary<int, UnitShowEvolveResVO>());
      }

      // Dictionary.Add throws if this unit id and rarity already have an entry; LoadEvolve stores
      // only after a lookup miss.
      Core.App.core.unitShowEvolveResVOs[unitVO.id].Add((int)unitVO.rarity_type, vo);
    }

    UnitShowEvolveResVO GetLoadedUnitShowEvolveResVO(UnitVO unitVO)
    {
      // Recreates the outer dictionary when it is null; the setter depends on this having run
      // first.
      if (Core.App.core.unitShowEvolveResVOs == null)
      {
        Core.App.core.unitShowEvolveResVOs = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, UnitShowEvolveResVO>>();
      }

      if (Core.App.core.unitShowEvolveResVOs.ContainsKey(unitVO.id))
      {
        if (Core.App.core.unitShowEvolveResVOs[unitVO.id].ContainsKey((int)unitVO.rarity_type))
        {
          return Core.App.core.unitShowEvolveResVOs[unitVO.id][(int)unitVO.rarity_type];
        }
      }

      // Null whenever the unit id or the rarity is missing.
      return null;
    }

    public void SetLoadedUnitShowComposeResVO(UnitVO unitVO, UnitShowComposeResVO vo)
    {
      // Same two-level layout and outer-dictionary rule as the evolve cache, with level as the
      // inner key.
      if (!Core.App.core.unitShowComposeResVOs.ContainsKey(unitVO.id))
      {
        Core.App.core.unitShowComposeResVOs.Add(unitVO.id, new System.Collections.Generic.Dictionary<int, UnitShowComposeResVO>());
      }

      // Add throws on a second entry for the same unit id and level; LoadCompose stores only after
      // a miss.
      Core.App.core.unitShowComposeResVOs[unitVO.id].Add(unitVO.level, vo);
    }

    UnitShowComposeResVO GetLoadedUnitShowComposeResVO(UnitVO unitVO)
    {
      // Recreates the outer dictionary when null, and returns null unless both the unit id and the
      // level are present.
      if (Core.App.core.unitShowComposeResVOs == null)
      {
        Core.App.core.unitShowComposeResVOs = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, UnitShowComposeResVO>>();
      }

      if (Core.App.core.unitShowComposeResVOs.ContainsKey(unitVO.id))
      {
        if (Core.App.core.unitShowComposeResVOs[unitVO.id].ContainsKey(unitVO.level))
        {
          return Core.App.core.unitShowComposeResVOs[unitVO.id][unitVO.level];
        }
      }

      return null;
    }

  }
}
