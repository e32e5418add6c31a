/*
 * Displays one day of a login bonus calendar: the reward icon with its count, the day-number
 * image, and a stamp that shows when the day is today or earlier. Init stores the scene assets
 * that SetData reads, so Init must run first. The row list then drives Show, Hide and PressStamp.
 */
namespace Scenes.Home
{
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

[RequireComponent(typeof(DescriptionTrigger))]
public class LoginBonusRewardCell : BaseScript {
  [SerializeField] private Animator _animator;
  [SerializeField] private Image _dayImage;
  [SerializeField] private List<Sprite> _dayNumSprites;
  [SerializeField] private GameObject _rewardCellRoot;
  [SerializeField] private GameObject _rewardCellPrefab;
  [SerializeField] private GameObject _content;
  [SerializeField] private GameObject _stamp;

  private RewardCellView _rewardCell;
  private int _dayIndex;
  private int _todayIndex;
  private RewardVO _rewardVO;
  private SceneAssets _sceneAssets;
  public RewardVO vo { get { return _rewardVO; } }

  private DescriptionTrigger _descriptionTrigger;
  public DescriptionTrigger descriptionTrigger {
    get {
      if (_descriptionTrigger == null) {
        _descriptionTrigger = GetComponent<DescriptionTrigger>();
      }
      return _descriptionTrigger;
    }
  }

  public void Init(RewardVO vo, int dayIndex, int todayIndex, SceneAssets sceneAssets) {
    _sceneAssets = sceneAssets;
    _content.SetActive(false);

    SetData(vo, dayIndex, todayIndex);
    descriptionTrigger.sceneAssets = sceneAssets;
    // The description popup fetches the reward through a delegate, so it always sees the latest
    // SetData. The inner reward cell's own trigger is disabled so that only this cell's trigger
    // responds.
    descriptionTrigger.delegeteReward = () => { return _rewardVO; };
    _rewardCell.descriptionTrigger.enabled = false;
  }

  public void SetData(RewardVO vo, int dayIndex, int todayIndex) {
    _rewardVO = vo;
    _dayIndex = dayIndex;
    _todayIndex = todayIndex;

    _rewardCell = _rewardCellRoot.AddPrefab<RewardCellView>(_rewardCellPrefab);
    _rewardCell.Init(vo, _sceneAssets.Find<Sprite>(vo.icon_path));
    if (vo.num > 1) {
      _rewardCell.ShowNumber(vo.num);
    }
    _rewardCell.Show();

    // The day index picks the sprite directly, so _dayNumSprites needs one entry per day shown;
    // day 0 uses the first sprite.
    _dayImage.sprite = _dayNumSprites[dayIndex];
    _dayImage.SetNativeSize();

    _stamp.SetActive(IsReceived());
  }

  public void Show() {
    _content.SetActive(true);
  }

  public void ShowWithAnimation() {
    Show();
    _animator.Play("Show");
  }

  public void Hide() {
    _content.SetActive(false);
  }

  public void PressStamp() {
    _stamp.SetActive(true);
    _animator.Play("PressStamp");
  }

  public void HideStamp() {
    _stamp.SetActive(false);
  }

  public bool IsReceivedNow() {
    return _dayIndex == _todayIndex;
  }

  /// <summary>
  /// Days up to and including today count as received: with today at 2, days 0, 1 and 2 are stamped
  /// and day 3 is not.
  /// </summary>
  public bool IsReceived() {
    return _dayIndex <= _todayIndex;
  }
}
}
