/*
 * Runs the gacha scene. It loads the available gachas and their assets, builds the scroll view,
 * and on a button click asks for confirmation before requesting a draw. The draw request and the
 * draw effect coroutine run side by side. The coroutine hides the UI, polls until the server
 * result lands in _resVO, loads the result assets and hands off to the result controller, which
 * calls back to show the menu, reload or draw again. On a draw error the effect stops, the result
 * hides and the scene reloads before the error shows.
 */
using Scenes.Home;
using Core;
using System.Collections.Generic;
using Shared;
using UnityEngine;
using System;
using LitJson;
using UnityEngine.Events;
using Core.VO;
using System.Collections;
using Shared.Modal;

namespace Scenes.Gacha {
  [RequireComponent(typeof(GachaAssetLoader))]
  [RequireComponent(typeof(Animator))]
  public class GachaScene : BaseScene {
    const string PageTitle = "召喚";
    const string URL_SUMMON = "/summon";
    [SerializeField]
    GachaScrollView _scrollView;
    [SerializeField]
    GachaResultEffectController _resultEffectController;
    [SerializeField]
    GachaAssetLoader _assetLoader;
    [SerializeField]
    GameObject _uiContainer;

    GachaVO _currentGachaVO;
    GachaDrawResVO _resVO;
    /// <summary>
    /// Handle of the running draw effect, kept so that a new draw or an error can stop it.
    /// </summary>
    Coroutine _drawEffectCoroutine;

    [HideInInspector]
    public CriAtomSource cri { get; private set; }
    [HideInInspector]
    public Jalriren.Cri.CriJingleHandler jingle { get; private set; }

    /// <summary>
    /// The loading overlay shows before the scene switch, and the fade-in starts only after the
    /// available list and its assets have loaded.
    /// </summary>
    public static void Load() {
      Core.App.layer.modal.ShowLoading(1.4f);
      LoadScene("Gacha", b => {
        var scene = b as GachaScene;
        scene.LoadRequires(vo => {
          scene.Init(vo);
          scene.StartFadeIn();
        });
      }, SceneMode.RemoveAllScenes);
    }

    public override void Dispose() {
      if (_scrollView != null) {
        _scrollView.Dispose();
        _scrollView = null;
      }
      if (_resultEffectController != null) {
        _resultEffectController.Dispose();
        _resultEffectController = null;
      }
      if (_assetLoader != null) {
        _assetLoader.Dispose();
        _assetLoader = null;
      }
      _resVO = null;
      _drawEffectCoroutine = null;
      base.Dispose();
    }

    /// <summary>
    /// The audio components are added only once. Reload calls Init again and reuses them, while the
    /// scroll view is rebuilt on every call.
    /// </summary>
    void Init(AvailableGachaResVO vo) {
      if (cri == null) {
        cri = gameObject.AddComponent<CriAtomSource>();
        cri.cueSheet = "se_system";
        cri.playOnStart = false;
        cri.loop = false;
      }
      if (jingle == null) {
        jingle = gameObject.AddComponent<Jalriren.Cri.CriJingleHandler>();
      }

      _scrollView.Init(vo.gachas, sceneAssets);
      _scrollView.SetButtonClickListener(OnGachaButtonClick);
      Core.App.core.player.charge_point = vo.charge_point;
    }

    void StartFadeIn() {
      StartCoroutine(FadeIn());
    }

    public override IEnumerator FadeIn() {
      ShowTitle(PageTitle, string.Empty, HomeScene.Load);
      ShowMenu();
      _scrollView.Show();
      yield return null;
      yield return fader.FadeIn();
    }

    public override IEnumerator FadeOut() {
      HideTitle();
      Core.App.layer.outSideArea.HideUpperAndLowerArea();
      yield return fader.FadeOut(true);
    }

    void ShowMenu() {
      Core.App.layer.header.Show(
          stamina: false,
          raidPoint: false,
          power: true,
          eventItem: false,
          anchor: TextAnchor.UpperRight
          );
      Core.App.layer.menu.ShowMenuButton("Gacha");
    }

    void HideMenu() {
      Core.App.layer.menu.HideAll();
      Core.App.layer.header.Hide();
    }

    void OnGachaButtonClick(GachaVO gachaVO, GachaButtonVO buttonVO) {
      OpenConfirm(gachaVO, buttonVO, StartDraw);
    }

    void OpenConfirm(
        GachaVO gachaVO,
        GachaButtonVO buttonVO,
        Action<GachaVO, GachaButtonVO> yesCallback,
        Action noCallback = null) {
      cri.Play(3);
      var consumeVO = buttonVO.resource_consume;
      var conf = new ResourceConsumeWindow.Config {
        mainStr = ResourceConsumeVO.BuildText(consumeVO)
        + "を使用して" + gachaVO.name + "を行います。\n"
        + "よろしいですか？",
        vos = new List<ResourceConsumeVO> { consumeVO },
        sceneAssets = this.sceneAssets,
        onYesClick = window => {
          // The window closes first and the callback runs from its close handler, so the draw
          // starts only after the window is gone.
          window.Close(() => yesCallback(gachaVO, buttonVO));
        },
        onNoClick = window => {
          window.Close(noCallback);
        },
      };
      Core.App.layer.modal.OpenResourceConsumeWindow(conf);
    }

    void StartDraw(GachaVO gachaVO, GachaButtonVO buttonVO) {
      Core.App.layer.modal.ShowLoading(1.4f);
      _currentGachaVO = gachaVO;
      // The draw runs without waiting for the response; the DrawEffect coroutine waits for _resVO
      // on its own.
      App.proxy.gachaProxy.Draw(gachaVO.code, buttonVO.position)
        .Catch(OnDrawError)
        .Done(OnDrawResultLoadFinish);
      StartDrawEffect();
    }

    void DrawOneMore(GachaButtonVO gachaButtonVO) {
      OpenConfirm(_currentGachaVO, gachaButtonVO, (vo, buttonVO) => {
        // A repeat draw first hides the current result screen and starts the new draw from that
        // callback.
        _resultEffectController.Hide(() => {
          StartDraw(vo, buttonVO);
        });
      });
    }

    void StartDrawEffect() {
      StopDrawEffect();
      _drawEffectCoroutine = StartCoroutine(DrawEffect());
    }

    void StopDrawEffect() {
      if (_drawEffectCoroutine == null) return;
      StopCoroutine(_drawEffectCoroutine);
      _drawEffectCoroutine = null;
    }

    IEnumerator DrawEffect() {
      yield return HideUI();
      // Polls once per frame. Only OnDrawResultLoadFinish sets the value, and on failure
      // OnDrawError stops this coroutine instead.
      while (_resVO == null) {
        yield return null;
      }
      yield return _assetLoader.LoadForDrawResult(_resVO, sceneAssets);
      Core.App.layer.modal.HideLoading();
      _resultEffectController.Show(
          resVO: _resVO,
          sceneAssets: sceneAssets,
          scene: this,
          onFinish: ShowMenu,
          reload: Reload,
          drawOneMore: DrawOneMore);
      // Cleared so that the next draw waits for its own response rather than reusing this one.
      _resVO = null;
    }

    IEnumerator ShowUI() {
      var animator = GetComponent<Animator>();
      _uiContainer.SetActive(true);
      _scrollView.Show();
      animator.Play("DrawEnd");
      // A frame passes after Play so the wait follows the new animation state; the menu is shown
      // in between.
      yield return null;
      ShowMenu();
      yield return new WaitForAnimation(animator);
    }

    IEnumerator HideUI() {
      var animator = GetComponent<Animator>();
      animator.Play("DrawStart");
      yield return null;
      HideMenu();
      yield return new WaitForAnimation(animator);
      _uiContainer.SetActive(false);
    }

    void OnDrawResultLoadFinish(GachaDrawResVO vo) {
      // The spent amount is the old count minus the new one, so 500 before and 200 after reports
      // 300. It must be read before the player value is overwritten below.
      int numOfChargedPower =
        App.core.player.charge_point.Point - vo.charge_point.Point;
      AppsFlyerManager.trackSpentingPower(
          AppsFlyerManager.SpentPowerType.Gacha, numOfChargedPower);
      // Setting this releases the wait loop in DrawEffect.
      _resVO = vo;
      Core.App.core.player.charge_point = vo.charge_point;
      Core.App.core.player.tutorial = vo.tutorial;
    }

    void OnDrawError(Exception exception) {
      StopDrawEffect();
      _resultEffectController.Hide(null);
      Reload();
      ShowError(exception);
    }

    void Reload() {
      Core.App.layer.modal.ShowLoading(1.4f);
      LoadRequires(vo => {
        Init(vo);
        StartCoroutine(ShowUI());
        Core.App.layer.modal.HideLoading();
      });
    }

    /// <summary>
    /// resVO is captured in the first step because the second step yields the asset result, which
    /// is ignored. Errors from either step go to ShowError.
    /// </summary>
    void LoadRequires(Action<AvailableGachaResVO> onLoadFinish) {
      AvailableGachaResVO resVO = null;
      App.proxy.gachaProxy.Availables()
        .Then(vo => {
          resVO = vo;
          return _assetLoader.Load(vo, this.sceneAssets);
        })
        .Done(sceneAssets => onLoadFinish(resVO))
        .Catch(ShowError);
    }

    /* method called from button events Start */
    public void OnClickSummonInfoButton() {
        int code = _scrollView.GetCurrentPage().vo.code;
        // The link joins the site host, the summon path and the code of the page in view, so code
        // 12 gives the host followed by /summon?code=12.
        string url = Core.ServerConfig.Instance.siteHost + URL_SUMMON + "?code=" + code;
        Core.App.OpenURL(url);
    }
    /* method called from button events End */
  }
}
