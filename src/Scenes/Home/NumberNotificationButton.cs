/*
 * Wraps a button with a count badge. The badge shows only when the count is positive and the
 * button is interactable, and it is rechecked whenever either of these changes.
 */
namespace Scenes.Home {
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core;
using Shared;

public class NumberNotificationButton : BaseScript {
  [SerializeField] private Button _button;
  [SerializeField] private GameObject _notificationGO;
  [SerializeField] private Number _number;
  private int _num;

  public void SetInteractable(bool interactable) {
    _button.SetInteractable(interactable);
    SetNotification();
  }

  public void SetListener(UnityAction action) {
    _button.SetListener(action);
  }

  public void SetNum(int num) {
    _num = num;
    SetNotification();
    _number.SetNum(NormalizedNumber(num));
  }

  private void SetNotification() {
    _notificationGO.SetActive(NeedsToShowNotification());
  }

  private bool NeedsToShowNotification() {
    if (_num <= 0) {
      return false;
    }

    if (!_button.interactable) {
      return false;
    }

    return true;
  }

  private int NormalizedNumber(int num) {
    // The displayed value caps at 99, so 150 shows as 99 and 42 shows as 42, while _num keeps the
    // real count.
    if (num < 100) {
      return num;
    }
    return 99;
  }
}
}
