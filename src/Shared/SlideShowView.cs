/*
 * Builds SlidePanels from textures or sprites under _slideContainer and plays them one after
 * another. Play fades in a single panel, or starts ShowPanels, which cycles through every panel
 * until there are none. Pause stops that loop and freezes each animator. Resume resets the panels
 * and calls Play, so the show starts again from the first panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using System.Collections;
using System.Collections.Generic;

namespace Shared
{
  public class SlideShowView : BaseScript
  {
    [SerializeField]
    private GameObject _slideContainer;

    /// <summary>
    /// Init appends to this list and never clears it, so calling Init again adds more panels after
    /// the current ones.
    /// </summary>
    [SerializeField]
    private List<SlidePanel> _slidePanels;

    [SerializeField]
    private GameObject _slidePanelPrefab;

    [SerializeField]
    private float _interval; // スライド表示間隔秒数

    private Coroutine _showPanelsCoroutine;

    public SlideShowView() : base()
    {
    }

    public float interval
    {
      get
      {
        return _interval;
      }

      set
      {
        _interval = value;
      }
    }

    public void Init(List<Texture2D> textures)
    {
      CreatePanels(textures);
    }

    public void Init(List<Sprite> sprites)
    {
      CreatePanels(sprites);
    }

    /// <summary>
    /// Disposes each panel and drops the list, so the show cannot be played again afterward.
    /// </summary>
    public override void Dispose()
    {
      if (_slidePanels != null)
      {
        _slidePanels.ForEach(panel => panel.Dispose());
        _slidePanels = null;
      }
    }

    private void CreatePanels(List<Texture2D> textures)
    {
      foreach (Texture2D texture in textures)
      {
        _slidePanels.Add(CreatePanel(texture));
      }
    }

    private void CreatePanels(List<Sprite> sprites)
    {
      foreach (Sprite sprite in sprites)
      {
        _slidePanels.Add(CreatePanel(sprite));
      }
    }

    private SlidePanel CreatePanel(Texture2D texture)
    {
      var panel = _slideContainer.AddPrefab<SlidePanel>(_slidePanelPrefab);
      panel.InitWithTexture(texture);
      return panel;
    }

    private SlidePanel CreatePanel(Sprite sprite)
    {
      var panel = _slideContainer.AddPrefab<SlidePanel>(_slidePanelPrefab);
      panel.InitWithSprite(sprite);
      return panel;
    }

    public void Play()
    {
      // A single slide fades in and stays on screen; there is no loop and no fade-out.
      if (_slidePanels.Count == 1)
      {
        _slidePanels.First().StartFadeIn();
      }
      else
      {
        _showPanelsCoroutine = StartCoroutine(ShowPanels());
      }
    }

    public void Pause()
    {
      if (_showPanelsCoroutine != null)
      {
        // Stopping the loop also stops any FadeIn it is waiting on, because that runs inside the
        // same coroutine. The fade-out started with StartFadeOut runs on the panel, so the panel
        // Pause calls below are what stop it.
        StopCoroutine(_showPanelsCoroutine);
        _showPanelsCoroutine = null;
      }
      _slidePanels.ForEach(panel => panel.Pause());
    }

    public void Resume()
    {
      foreach (var panel in _slidePanels)
      {
        // The animator is sent back to its default state before speed is restored, so no panel is
        // left halfway through a fade.
        panel.PlayDefault();
        panel.Resume();
      }

      Play();
    }

    private IEnumerator ShowPanels()
    {
      // With no panels this ends at once; otherwise it goes round the list until stopped.
      while (_slidePanels.Count > 0)
      {
        foreach (var panel in _slidePanels)
        {
          yield return panel.FadeIn();
          
          yield return new WaitForSeconds(interval);
          panel.StartFadeOut();
          yield return null;

          // Waiting only until 0.8 of the "Out" clip lets the next panel start fading in while the
          // last part of this fade-out is still playing.
          yield return panel.WaitForAnimation(0.8f); // 若干フェードして外に出る
        }
      }
    }

  }
}
