/*
 * Builds one scroll page per gacha, each with its own tab. It forwards the gacha button listener
 * to every page and starts the slide show on each page. Tab images come from the scene assets and
 * are tinted by toggle state.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.VO;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Shared;

namespace Scenes.Gacha {
  public class GachaScrollView
    : ToggledScrollView<GachaPage> {
    List<GachaVO> _vos;
    SceneAssets _sceneAssets;

    public void Init(List<GachaVO> vos, SceneAssets sceneAssets) {
      _vos = vos;
      _sceneAssets = sceneAssets;
      ClearPages();
      CreatePages(vos, sceneAssets);
      onToggleValueChange += SetToggleImageColor;
    }

    public void Show() {
      GetAllPages().ForEach(page => page.StartSlideShow());
    }

    public override void Dispose() {
      base.Dispose();
    }

    void CreatePages(List<GachaVO> gachaVOs, SceneAssets sceneAssets) {
      for (int i = 0; i < gachaVOs.Count; i++) {
        CreatePage(i).Init(gachaVOs[i], sceneAssets);
      }
    }

    /// <summary>
    /// The index is looked up in _vos, which Init sets before it creates any page.
    /// </summary>
    protected override void ConfigureToggle(int index, Toggle toggle) {
      var image = toggle.gameObject.FindDeep<Image>("Image");
      image.sprite = _sceneAssets.Find<Sprite>(_vos[index].TabPath());
      image.SetNativeSize();
      SetToggleImageColor(toggle);
    }

    public void SetButtonClickListener(
        Action<GachaVO, GachaButtonVO> onButtonClick) {
      GetAllPages().ForEach(page => page.SetButtonClickListener(onButtonClick));
    }

    void SetToggleImageColor(Toggle toggle) {
      var image = toggle.gameObject.FindDeep<Image>("Image");
      if (image != null) {
        // Selected tabs get one tint and the rest get another; a toggle without an Image child is
        // left alone.
        image.color = toggle.isOn ? ColorExtensions.ToColor(0xffffffff) : ColorExtensions.ToColor(0x7C7C7Cff);
      }
    }
  }
}
