/*
 * Shows one summon banner: Init keeps the banner, gives the slide show the sprites found in
 * sceneAssets for its slide paths, and fills the fixed buttons. SetButtonClickListener reads that
 * banner, so it must come after Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Gacha {
  /// <summary>
  /// One summon banner: its slide show and one button for each way to draw.
  /// </summary>
  public class GachaPage : BaseScript {
    [SerializeField]
    SlideShowView _slideShow;
    [SerializeField]
    List<Button> _buttons;

    public GachaVO vo { get; private set; }

    public void Init(GachaVO vo, SceneAssets sceneAssets) {
      this.vo = vo;
      _slideShow.Init(vo.SlideImagePaths().Select(path => sceneAssets.Find<Sprite>(path)).ToList());
      for (int i = 0; i < _buttons.Count; i++) {
        // Slots beyond the list, and empty buttons, stay hidden.
        if (i >= vo.buttons.Count || vo.buttons[i].isNull()) {
          _buttons[i].SetActive(false);
          continue;
        }
        _buttons[i].GetComponent<Image>().sprite = sceneAssets.Find<Sprite>(vo.buttons[i].ImagePath(vo));
        _buttons[i].interactable = vo.buttons[i].available;
        _buttons[i].SetActive(true);
      }
    }

    public void SetButtonClickListener(Action<GachaVO, GachaButtonVO> onButtonClick) {
      // Bounded by both lists: with three buttons and two entries, only the first two get
      // listeners.
      for (int i = 0; i < _buttons.Count && i < vo.buttons.Count; i++) {
        // Copied into a local so each listener keeps its own button; a lambda using i would see
        // the loop's final value.
        var buttonVO = vo.buttons[i];
        _buttons[i].SetListener(() => onButtonClick(vo, buttonVO));
      }
    }

    public void StartSlideShow() {
      _slideShow.Play();
    }
  }
}
