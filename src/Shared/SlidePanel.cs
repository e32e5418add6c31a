/*
 * Wraps one slide image whose Animator plays the "In", "Out" and "Default" states. The Fade
 * methods are IEnumerators, so a caller can yield them inside its own coroutine or start them on
 * their own. Pause and Resume freeze the animator and start it again through its speed.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using System.Collections;

namespace Shared
{
  public class SlidePanel : BaseScript
  {
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Image _image;

    public SlidePanel() : base()
    {
    }

    /// <summary>
    /// Replaces the serialized references with components found on this same object.
    /// </summary>
    protected override void Start()
    {
      _animator = GetComponent<Animator>();
      _image = GetComponent<Image>();
    }

    public override void Dispose()
    {
      base.Dispose();
    }

    public void InitWithTexture(Texture2D texture)
    {
      Rect rect = new Rect(0, 0, texture.width, texture.height);
      // The sprite covers the whole texture, and its pivot is set to Vector2.zero.
      InitWithSprite(Sprite.Create(texture, rect, Vector2.zero));
    }

    public void InitWithSprite(Sprite sprite)
    {
      _image.sprite = sprite;
    }

    public void StartFadeIn()
    {
      StartCoroutine(FadeIn());
    }

    public IEnumerator FadeIn()
    {
      _animator.Play("In");
      // Waits one frame after Play so the animator is in the new state before WaitForAnimation
      // measures its progress.
      yield return null;

      yield return WaitForAnimation();
    }

    public void StartFadeOut()
    {
      StartCoroutine(FadeOut());
    }

    public IEnumerator FadeOut()
    {
      _animator.Play("Out");
      yield return null;
      yield return WaitForAnimation();
    }

    /// <summary>
    /// Waits on animator layer 0 until normalizedTime is reached; 1 means the end of the clip.
    /// </summary>
    public IEnumerator WaitForAnimation(float normalizedTime = 1f)
    {
      yield return new WaitForAnimation(_animator, 0, normalizedTime);
    }

    public void Pause()
    {
      _animator.speed = 0;
    }

    public void Resume()
    {
      _animator.speed = 1;
    }

    public void PlayDefault()
    {
      _animator.Play("Default");
    }
  }
}
