/*
 * Shows a pageable series of tutorial or help images. Show(Action<int>) plays the player's pending
 * tutorial and reports its code to onClose on closing, while Show(SceneHelpsVO) plays help images
 * with no callback. Both load sprites in a coroutine before Init sets up paging, and Hide releases
 * the loaded assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Scenes;
using Shared;
using UniRx;
using System.Linq;

namespace Core
{

  public class TutorialView : BaseScript
  {
    [SerializeField] Image image;
    [SerializeField] Button leftPager;
    [SerializeField] Button rightPager;
    [SerializeField] Button closeButton;
    [SerializeField] Number imageNum;
    SceneAssets sceneAssets = new SceneAssets();

    TutorialVO vo;
    Action<int> onClose;
    List<Sprite> sprites;
    int spriteIndex;

    public void Show(Action<int> onClose)
    {
      SetActive(true);
      vo = App.core.player.tutorial;
      this.onClose = onClose;
      // With no graphics, the view is hidden and onClose is called at once with the tutorial code.
      if (vo.graphics.Count != 0)
      {
        StartCoroutine(LoadAssets(() =>
        {
          Init();
        }));
      }
      else
      {
        // 再生するチュートリアルがないなら終了
        SetActive(false);
        onClose(App.core.player.tutorial.code);
      }
    }

    public void ShowHelpView(AppConst.SceneType scene_type, Action onFinish)
    {
      App.layer.modal.ShowBlankModal();
      // A blank modal covers the screen while help is fetched. On success the scene is marked
      // visited, the help images are shown only if there are any, and onFinish runs in both cases.
      App.proxy.player.ShowHelp(scene_type).Done(vo =>
      {
        App.core.player.VisitScene(scene_type);

        if (vo.graphics.Count != 0)
        {
          App.layer.tutorial.Show(vo);
        }
        onFinish();

        App.layer.modal.HideBlankModal();
      }).Catch(BaseScene.ShowError);
    }

    // ヘルプ表示
    public void Show(SceneHelpsVO vo)
    {
      // Clearing vo and onClose marks help mode, so Hide skips the close callback and never reads
      // vo.
      this.vo = null;
      this.onClose = null;
      SetActive(true);

      StartCoroutine(LoadAssets(vo, () =>
      {
        Init();
      }));
    }

    IEnumerator LoadAssets(Action onFinish)
    {
      yield return sceneAssets.Load(App.core.player.tutorial.graphic_paths, typeof(Sprite));
      // Sprites follow the order of graphic_paths, which sets the page order.
      sprites = vo.graphic_paths.Select(path => sceneAssets.Find<Sprite>(path)).ToList();
      onFinish();
    }

    // ヘルプ表示版
    IEnumerator LoadAssets(SceneHelpsVO vo, Action onFinish)
    {
      yield return sceneAssets.Load(vo.graphic_paths, typeof(Sprite));
      sprites = vo.graphic_paths.Select(path => sceneAssets.Find<Sprite>(path)).ToList();
      onFinish();
    }

    private void Init()
    {
      spriteIndex = 0;
      SetImage();

      // The pagers and the counter appear only when there are two or more images.
      imageNum.SetActive(sprites.Count > 1);
      leftPager.SetActive(sprites.Count > 1);
      rightPager.SetActive(sprites.Count > 1);

      leftPager.SetListener(() => { ChangeImage(-1); });
      rightPager.SetListener(() => { ChangeImage(+1); });
      closeButton.SetListener(() => { Hide(); });
    }

    void ChangeImage(int direction)
    {
      if (direction > 0)
      {
        spriteIndex = (spriteIndex + 1) % sprites.Count;
      }
      else
      {
        // Adding the count before the modulo keeps the index non-negative: with four images, going
        // back from 0 gives 3.
        spriteIndex = (spriteIndex - 1 + sprites.Count) % sprites.Count;
      }
      Debug.Log(spriteIndex);
      SetImage();
    }

    void SetImage()
    {
      image.sprite = sprites[spriteIndex];
      // The counter is one-based, e.g. "1/4" for the first of four images.
      imageNum.SetNumStr(string.Format("{0}/{1}", spriteIndex + 1, sprites.Count));
      image.SetActive(true);
    }

    private void Hide()
    {
      if (onClose != null)
      {
        onClose(vo.code);
      }

      image.SetActive(false);
      SetActive(false);
      // Assets are released only after the callback has run and the view is hidden.
      sceneAssets.Dispose();
    }
  }
}
