/*
 * Drives a black sprite cover. Show makes it opaque at once, FadeIn tweens alpha from 1 to 0, and
 * FadeOut makes it visible at 0 and tweens it to 1. Both fades report completion through one
 * stored callback.
 */
using UnityEngine;
using Core;

namespace Scenes.Gacha {
  [RequireComponent(typeof(SpriteRenderer))]
  public class GachaFadeCover : BaseScript {
    [SerializeField]
    SpriteRenderer _spriteRenderer;
    [SerializeField]
    float _fadeDuration;

    System.Action _onFinish;

    public void Show() {
      SetValue(1);
      SetActive(true);
    }

    public void Hide() {
      // Hide leaves alpha as it is, and FadeIn does not reactivate the cover.
      SetActive(false);
    }

    public void FadeIn(System.Action onFinish) {
      _onFinish = onFinish;
      // The tween calls SetValue and OnComplete by name, so renaming either method breaks the
      // fade.
      iTween.ValueTo(gameObject, iTween.Hash(
            "from", 1f,
            "to", 0f,
            "time", _fadeDuration,
            "onupdate", "SetValue",
            "oncomplete", "OnComplete",
            "oncompletetarget", this.gameObject
            ));
    }

    public void FadeOut(System.Action onFinish) {
      SetValue(0);
      SetActive(true);
      _onFinish = onFinish;
      iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", _fadeDuration,
            "onupdate", "SetValue",
            "oncomplete", "OnComplete",
            "oncompletetarget", this.gameObject
            ));
    }

    void SetValue(float alpha) {
      _spriteRenderer.color = new Color(0, 0, 0, alpha);
    }

    /// <summary>
    /// Only the callback from the most recent fade is kept; a null callback is allowed.
    /// </summary>
    void OnComplete() {
      if (_onFinish != null) _onFinish();
    }
  }
}
