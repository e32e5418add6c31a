/*
 * Shows a balloon for the next achievement with its first reward, its progress, and a receive
 * button that is enabled only when the status is Achieved. A click sends a receive request and
 * updates the player's notification data. It then loads the reward assets and opens a result
 * dialog, and closing that dialog passes the next achievement to the callback given in Init. Init
 * must run before SetData, which looks up sprites in the stored scene assets. The balloon counts
 * as open whenever its game object is active.
 */
namespace Scenes.Home
{

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

public class NextAchievementBalloon : BaseScript {
  [SerializeField] private Animator _animator;
  [SerializeField] private Text _title;
  [SerializeField] private RewardCellView _rewardItem;
  [SerializeField] private Text _rewardText;
  [SerializeField] private AchievementProgressBar _progressBar;
  [SerializeField] private Button _achieveButton;
  [SerializeField] private GameObject _resultDialogPrefab;
  private SceneAssets _sceneAssets;
  private AchievementVO _vo;
  private Action<AchievementVO> _onResultClose;

  public void Init(SceneAssets sceneAssets, Action<AchievementVO> onResultClose) {
    _sceneAssets = sceneAssets;
    _onResultClose = onResultClose;
  }

  public void Toggle(AchievementVO vo) {
    // Clicks that arrive while an open or close animation runs are ignored, so a toggle cannot cut
    // an animation short.
    if (IsAnimating()) {
      return;
    }

    if (IsOpened()) {
      Hide();
      return;
    }

    Show(vo);
  }

  public void Show(AchievementVO vo) {
    if (vo.IsNull()) {
      return;
    }

    SetData(vo);
    SetActive(true);

    StartCoroutine(ShowInternal());
  }

  public void SetData(AchievementVO vo) {
    _vo = vo;

    _title.text = vo.name;
    // Only the first reward is shown, so rewards must contain at least one entry.
    Sprite sprite = _sceneAssets.Find<Sprite>(vo.rewards[0].icon_path);
    _rewardItem.Init(vo.rewards[0], sprite);
    _rewardText.text = vo.rewards[0].GetNameWithNum();
    _progressBar.SetData(vo);
    _achieveButton.SetInteractable(vo.status == AchievementStatus.Achieved);
    _achieveButton.SetListener(OnAchieveButtonClick);
  }

  private IEnumerator ShowInternal() {
    _animator.Play("Open");
    yield return null;
    yield return new WaitForAnimation(_animator, 0);
  }

  public void Hide() {
    StartCoroutine(HideInternal(() => { SetActive(false); }));
  }

  private IEnumerator HideInternal(Action onFinish = null) {
    _animator.Play("Close");
    yield return null;
    yield return new WaitForAnimation(_animator, 0);
    if (onFinish != null) {
      onFinish();
    }
  }

  private void OnAchieveButtonClick() {
    // The button is disabled at once so that a second click cannot send another request while this
    // one is pending.
    _achieveButton.SetInteractable(false);
    App.layer.modal.ShowLoading();
    App.proxy.achievement.Receive(_vo.id)
    .Done((vo) => {
      OnRewardReceived(vo);
      UpdatePlayerInfo(vo);
      App.layer.modal.HideLoading();
    })
    .Catch(BaseScene.ShowError);
  }

  private void UpdatePlayerInfo(AchievementResVO resVO) {
    App.core.player.notification = resVO.player.notification;
  }

  private void OnRewardReceived(AchievementResVO resVO) {
    StartCoroutine(ShowResult(_vo, resVO.next_achievement));
  }

  private bool IsAnimating() {
    if (!gameObject.activeSelf) {
      return false;
    }

    var animatorState = _animator.GetCurrentAnimatorStateInfo(0);
    // A normalizedTime above 0 and up to 1 means the current state on layer 0 is partway through
    // its first play. At 0, or after it has passed 1, the balloon counts as idle.
    return (animatorState.normalizedTime > 0 && animatorState.normalizedTime <= 1);
  }

  public void UpdateData(AchievementVO vo) {
    if (IsOpened()) {
      StartCoroutine(UpdateDataInternal(vo));
    } else {
      if (!vo.IsNull()) {
        SetData(vo);
      }
    }
  }

  private IEnumerator UpdateDataInternal(AchievementVO vo) {
    if (vo.IsNull()) {
      Hide();
      yield break;
    }

    // For the same achievement the open balloon is left as it is. A different achievement closes
    // the balloon, swaps in the new data and reopens it.
    if (vo.id == _vo.id) {
      yield break;
    }

    yield return HideInternal();
    SetData(vo);
    yield return ShowInternal();
  }

  private IEnumerator ShowResult(AchievementVO vo, AchievementVO nextVO) {
    yield return RewardVO.LoadAssets(_sceneAssets, vo.rewards);
    // Assets for both the received rewards and the next achievement's rewards load before the
    // dialog is built.
    if (!nextVO.IsNull()) {
      yield return RewardVO.LoadAssets(_sceneAssets, nextVO.rewards);
    }

    AchievementResultDialog resultDialog = BaseWindow.BuildFromPrefab<AchievementResultDialog>(_resultDialogPrefab);
    resultDialog.Open(vo.rewards.Select(r => new AchievementResultInfo(_sceneAssets, r)).ToList(), () => {
      if (_onResultClose != null) {
        _onResultClose(nextVO);
      }
    });
  }

  private bool IsOpened() {
    return gameObject.activeSelf;
  }
}
}
