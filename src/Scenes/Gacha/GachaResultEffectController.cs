using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Jalriren.Cri;

namespace Scenes.Gacha {
  /// <summary>
  /// Plays a draw's result: the card effect, then a cut-in for each reward, then the buttons to go
  /// back or to draw again.
  /// </summary>
  public class GachaResultEffectController : BaseScript {
    [SerializeField]
    GameObject _drawEffectPrefab;
    [SerializeField]
    GachaRewardIntroducer _introducer;
    [SerializeField]
    Button _nextButton;
    [SerializeField]
    Button _backButton;
    [SerializeField]
    Button _drawOneMoreButton;

    GachaDrawEffect _drawEffect;
    Coroutine _showCoroutine;

    public void Show(
        GachaDrawResVO resVO,
        SceneAssets sceneAssets,
        GachaScene scene,
        Action onFinish,
        Action reload,
        Action<GachaButtonVO> drawOneMore) {
      SetActive(true);
      _showCoroutine = StartCoroutine(
          ShowInternal(resVO, sceneAssets, scene, onFinish, reload, drawOneMore));
    }

    IEnumerator ShowInternal(
        GachaDrawResVO resVO,
        SceneAssets sceneAssets,
        GachaScene scene,
        Action onFinish,
        Action reload,
        Action<GachaButtonVO> drawOneMore) {
      _backButton.SetActive(false);
      _drawOneMoreButton.SetActive(false);
      _nextButton.SetActive(true);
      // A new effect per draw, since the effect adds its cards on Init.
      _drawEffect = AddPrefab<GachaDrawEffect>(_drawEffectPrefab);
      _drawEffect.Init(resVO.results, isOpen => {
        scene.jingle.Play(isOpen ? CriConsts.Jingle.SummonStart03 : CriConsts.Jingle.SummonStart02);
      });
      scene.jingle.Play(CriConsts.Jingle.SummonStart);
      _drawEffect.Show(_nextButton);
      yield return _drawEffect.Wait();
      _drawEffect.effectPlayer.ResetButtons();
      yield return _introducer.Show(resVO.results, _nextButton, sceneAssets, scene);
      _nextButton.SetActive(false);

      _backButton.SetListener(() => Hide(reload));
      _backButton.SetActive(true);
      // The response names the button to draw again with; without one there is no second draw.
      var buttonVO = resVO.button;
      if (buttonVO != null && !buttonVO.isNull()) {
        _drawOneMoreButton.interactable = buttonVO.available;
        _drawOneMoreButton.SetListener(() => drawOneMore(buttonVO));
        _drawOneMoreButton.SetActive(true);
      }
      _showCoroutine = null;
      onFinish();
    }

    /// <summary>
    /// Stops a result still playing and removes it; onFinish may be null.
    /// </summary>
    public void Hide(Action onFinish) {
      if (_showCoroutine != null) {
        StopCoroutine(_showCoroutine);
        _showCoroutine = null;
      }
      _introducer.OnSkip();
      if (_drawEffect != null) {
        Destroy(_drawEffect.gameObject);
        _drawEffect = null;
      }
      SetActive(false);
      if (onFinish != null) onFinish();
    }
  }
}
