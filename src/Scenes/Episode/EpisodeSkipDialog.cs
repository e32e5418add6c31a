using UnityEngine;
using UnityEngine.UI;
using Core;
using System;

namespace Scenes.Episode
{
  public class EpisodeSkipDialog : BaseScript
  {
    #region serialize fields

    [SerializeField] Button modalButton;   // 背景(タップしたら閉じる)
    [SerializeField] Button cancelButton;  // キャンセルボタン
    [SerializeField] Button skipButton;    // エピソードをスキップするボタン

    #endregion

    /// <summary>
    /// クリック時の処理
    /// </summary>
    Action onClick;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="onClick">OK押された時の処理</param>
    public void Init(Action onClick)
    {
      this.onClick = onClick;

      // The background and cancel buttons only close the dialog; the skip callback does not run.
      modalButton.SetListener(Hide);
      cancelButton.SetListener(Hide);

      skipButton.SetListener(OnClick);
    }

    /// <summary>
    /// 表示する
    /// </summary>
    public void Show()
    {
      SetActive(true);
    }

    /// <summary>
    /// 隠す
    /// </summary>
    public void Hide()
    {
      SetActive(false);
    }

    /// <summary>
    /// OK押された時の処理
    /// </summary>
    void OnClick()
    {
      // The skip callback runs before the dialog hides.
      onClick();
      Hide();
    }


  }
}
