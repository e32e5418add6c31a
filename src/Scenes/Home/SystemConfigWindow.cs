/*
 * Runs the system menu window: Open shows it and calls Init, which wires the menu buttons,
 * initialises the embedded settings view and shows the top menu. Choosing settings moves to a sub
 * window through the ChangeState coroutine, which plays an Animator state and records the new
 * state only after any animation ends. Closing from the settings sub window first saves the
 * settings and then returns to the top menu. Closing from any other state removes the listeners,
 * disposes the settings view and closes with the callback given to Open. canvas.interactable
 * doubles as a busy flag that blocks clicks while a transition or save is running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

using Core;
using Core.VO;
using Shared;
using Shared.Modal;
using Shared.Utils;
using Scenes.Profile;

namespace Scenes.Home
{
  public class SystemConfigWindow : BaseWindow
  {
    private enum StateType
    {
      Top,
      SystemSetting,
      PaymentHistory
    }

    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private UnityEngine.UI.Button modal;
    [SerializeField] private UnityEngine.UI.Button closeButton;
    [SerializeField] private UnityEngine.UI.Button profileButton;

    [SerializeField] private UnityEngine.UI.Button systemSettingButton;
    [SerializeField] private UnityEngine.UI.Button playerDataTransferButton;
    [SerializeField] private UnityEngine.UI.Button playerDataLinkButton;
    [SerializeField] private UnityEngine.UI.Button helpButton;
    [SerializeField] private UnityEngine.UI.Button termsButton;
    [SerializeField] private UnityEngine.UI.Button paymentHistoryButton;
    [SerializeField] private UnityEngine.UI.Button soundTestButton;
    [SerializeField] private SystemSettingView systemSettingView;
    [SerializeField] private GameObject playerTransferWindowPrefab;


    private Action onClose = null;
    /// <summary>
    /// Tracks which panel is shown; OnClickClose uses it to choose between saving settings and
    /// closing the window.
    /// </summary>
    private StateType stateType = StateType.Top;
    public override void Open(Action onClose)
    {
      this.onClose = onClose;
      SetActive(true);
      // The callback given to base.Open hides the loading indicator and blank modal; the caller's
      // onClose is kept separately for CloseAndDispose.
      base.Open(() =>
      {
        // モーダルを閉じる前にローディングを非表示にする
        App.layer.modal.HideLoading();
        // モーダルの後ろにある半透明の黒を消す
        App.layer.modal.HideBlankModal();
      });

      Init();
    }

    void Init()
    {
      selectFirst = closeButton;

      profileButton.SetListener(OnClickProfileButton);
      systemSettingButton.SetListener(() => StartCoroutine(ChangeState(StateType.SystemSetting)));

      playerDataTransferButton.SetListener(OnClickPlayerDataTransfer);
      playerDataLinkButton.SetListener(OnClickPlayerDataLink);
      paymentHistoryButton.SetListener(() => StartCoroutine(ChangeState(StateType.PaymentHistory)));
      termsButton.SetListener(OnClickTermsButton);
      modal.SetListener(OnClickClose);
      closeButton.SetListener(OnClickClose);

      systemSettingView.Init();

      HideAllContents();
      AllButtonActivate(true);
    }

    IEnumerator ChangeState(StateType nextState)
    {
      // Turning interactable off first means OnClickClose ignores clicks until the transition
      // below has finished.
      canvas.interactable = false;

      HideAllContents();
      AllButtonActivate(false);

      switch (nextState)
      {
        case StateType.Top:
          yield return HideSubWindow();
          AllButtonActivate(true);
          break;
        case StateType.SystemSetting:
          // The settings view is activated only after the show animation completes.
          yield return ShowSubWindow();
          systemSettingView.SetActive(true);
          break;
        case StateType.PaymentHistory:
          AllButtonActivate(true);
          break;
      }

      // The state is recorded only once the transition is done, just before clicks are allowed
      // again.
      stateType = nextState;

      canvas.interactable = true;
    }

    void AllButtonActivate(bool activate)
    {
      profileButton.SetActive(activate);
      systemSettingButton.SetActive(activate);
      playerDataTransferButton.SetActive(activate);
      playerDataLinkButton.SetActive(activate);
      helpButton.SetActive(activate);
      termsButton.SetActive(activate);
    }

    void HideAllContents()
    {
      systemSettingView.SetActive(false);
    }

    IEnumerator ShowSubWindow()
    {
      var animator = GetComponent<Animator>();
      // Layer 0 at normalized time 0 restarts the state from its first frame even if it was
      // already playing.
      animator.Play("ShowSubWindow", 0, 0);
      yield return null; // 1フレーム待ってAnimatorを更新
      yield return new WaitForAnimation(animator, 0);
    }

    IEnumerator HideSubWindow()
    {
      var animator = GetComponent<Animator>();
      animator.Play("HideSubWindow", 0, 0);
      yield return null; // 1フレーム待ってAnimatorを更新
      yield return new WaitForAnimation(animator, 0);
    }

    void OnClickProfileButton()
    {
      // The profile scene is requested for the current player before the window closes itself.
      ProfileScene.Load(App.core.player.id);
      CloseAndDispose();
    }

    void OnClickPlayerDataTransfer()
    {
      var window = PlayerTransferWindow.BuildForTransfer(playerTransferWindowPrefab, false);
      window.Open();
    }

    void OnClickPlayerDataLink()
    {
      var window = PlayerTransferWindow.BuildForLink(playerTransferWindowPrefab, false);
      window.Open();
    }

    public void OnClickHelpButton()
    {
      App.OpenURL(URLUtil.GetHelp());
    }

    public void OnClickTermsButton()
    {
      App.OpenURL(URLUtil.GetTerms());
    }

    void OnClickClose()
    {
      // A click while a transition or save is in progress does nothing.
      if (!canvas.interactable)
      {
        return;
      }
      canvas.interactable = false;

      switch (stateType)
      {
        default:
          CloseAndDispose();
          break;
        case StateType.SystemSetting:
          // Saves sound settings and then battle settings, then animates back to the top menu.
          // ChangeState re-enables the canvas only at its end, so the window stays locked until
          // the saves have completed.
          systemSettingView.UpdateSetting(() => StartCoroutine(ChangeState(StateType.Top)));
          break;
      }
    }

    void CloseAndDispose()
    {
      profileButton.onClick.RemoveAllListeners();
      systemSettingButton.onClick.RemoveAllListeners();
      playerDataTransferButton.onClick.RemoveAllListeners();
      playerDataLinkButton.onClick.RemoveAllListeners();
      helpButton.onClick.RemoveAllListeners();
      termsButton.onClick.RemoveAllListeners();
      paymentHistoryButton.onClick.RemoveAllListeners();
      modal.onClick.RemoveAllListeners();
      closeButton.onClick.RemoveAllListeners();

      systemSettingView.Dispose();

      Close(onClose);
    }
  }
}
