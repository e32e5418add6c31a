/*
 * Maps a unit's episodes onto a fixed list of buttons and passes the tapped episode's code to the
 * callback stored by Init.
 */
using System;
using System.Collections.Generic;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitEpisodeView : Core.BaseScript
  {
    [SerializeField]
    List<Button> buttons;

    private Action<int> onClick;

    public UnitEpisodeView() { }

    public void Init(UnitVO vo, Action<int> onClick)
    {
      this.onClick = onClick;
      // ***** ボタンの初期化
      for (int i = 0; i < buttons.Count; i++)
      {
        // ***** ボタンに話数VOが入っていれば有効化
        if (i < vo.episodes.Count) {
          buttons[i].SetActive(true);
          EpisodeVO ev = vo.episodes[i];
          buttons[i].SetListener(() => { OnClick(ev.code); });
        } else {
          buttons[i].SetActive(false);
        }
      }
    }

    private void OnClick(int code)
    {
      onClick.Invoke(code);
    }
  }
}
