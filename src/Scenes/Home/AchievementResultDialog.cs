/*
 * Shows achievement results in a modal list: the list view is filled before the window activates,
 * and the loading and blank overlays are hidden once opening finishes.
 */
namespace Scenes.Home {
using System;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Shared.Modal;

public class AchievementResultDialog : BaseWindow {
  [SerializeField] private AchievementResultView listView;
  private Action _onClose;

  public static AchievementResultDialog Open(GameObject prefab, List<AchievementResultInfo> tableData) {
    AchievementResultDialog dialog = BuildFromPrefab<AchievementResultDialog>(prefab);
    dialog.Open(tableData);
    return dialog;
  }

  public void Open(List<AchievementResultInfo> tableData, Action onClose = null) {
    _onClose = onClose;

    listView.Init(tableData);
    SetActive(true);

    Open(() => {
      App.layer.modal.HideLoading();
      App.layer.modal.HideBlankModal();
    });
  }

  /// <summary>
  /// Hands the base Close the callback saved by the instance Open, which is null when the dialog
  /// came from the static Open.
  /// </summary>
  public void Close() {
    Close(_onClose);
  }
}
}
