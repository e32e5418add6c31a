/*
 * Shows the weapon grid and a right panel that switches between the achievement summary and one
 * weapon's details. Init sets up the WeaponListParentView on the same GameObject with five
 * columns, wires the cell init and click callbacks, and shows the list sorted by code ascending. A
 * click on an owned weapon starts OnClickCell, which blocks input, plays the current panel's hide
 * animation, lets ChangeState pick the next panel, plays its show animation, and then unblocks.
 * The selection is kept as a weapon code, so OnInitCell can restore focus on any cell that shows
 * that code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Core;
using Core.VO;
using Scenes.Weapon;

namespace Scenes.Catalog {
  public class CatalogWeaponsView : BaseScript {
    [SerializeField] private Animator rightAnimator;
    
    [SerializeField] private CatalogWeaponDetailView weaponDetailView;
    private const int COL_NUM = 5;
    private WeaponCellView selectedWeaponCell;
    /// <summary>
    /// 0 means nothing is selected. Init and ChangeState reset it to 0.
    /// </summary>
    private int selectedWeaponCode;
    private enum RightPanelState{
      Achivement, detail,
    }
    private RightPanelState rightPanelState;
    /// <summary>
    /// Looked up again on every access, so a WeaponListParentView must sit on this same GameObject.
    /// </summary>
    private WeaponListParentView weaponListParentView {
      get {
        return GetComponent<WeaponListParentView>();
      }
    }
    public void Init(List<WeaponVO> catalogWeapons, SceneAssets sceneAssets, System.Action achivemantAnim) {
      weaponListParentView.Init(catalogWeapons, COL_NUM, sceneAssets);
      weaponDetailView.Init(sceneAssets);
      // Both callbacks are assigned before Show is called below.
      weaponListParentView.onInit = OnInitCell;
      weaponListParentView.onClick = (cellView) => {
        // Only owned weapons change the panel; an unowned weapon only shows a notice.
        if(cellView.weaponVO.get_flg) StartCoroutine(OnClickCell(cellView, achivemantAnim));
        else App.layer.modal.ShowNoticeMessage("まだ所持していません");
      };
      selectedWeaponCell = null;
      selectedWeaponCode = 0;
      weaponListParentView.Show(new WeaponListConditionInfo{
        sortType = SortType.Code,
        orderType = OrderType.Asc
      }, false, -1,false);
    }

    /// <summary>
    /// Focus is decided by weapon code rather than by cell object, so a cell that is set up again
    /// keeps the highlight only if it still shows the selected code.
    /// </summary>
    private void OnInitCell(WeaponCellView weaponCellView) {
      if(selectedWeaponCode == weaponCellView.weaponVO.code) {
        weaponCellView.Focus();
      } else {
        weaponCellView.UnFocus();
      }

      weaponCellView.Activate(weaponCellView.weaponVO.get_flg, string.Empty);
    }

    private IEnumerator OnClickCell(WeaponCellView weaponCellView, System.Action achivemantAnim) {
      // The blank modal stays up until the last line of this coroutine, so no further clicks can
      // start an overlapping transition.
      App.layer.modal.ShowBlankModal();
      // The hide animation depends on the panel currently shown; the detail preview is reset
      // before its panel hides.
      switch(rightPanelState) {
        case RightPanelState.Achivement:
        rightAnimator.Play("HideAchivement", 0, 0);
        break;
        case RightPanelState.detail:
        weaponDetailView.AnimSet(false);
        rightAnimator.Play("HideDetail",0,0);
        break;
      }
      // Waits one frame after Play so the animator has switched state before WaitForAnimation
      // watches layer 0.
      yield return null;
      yield return new Shared.WaitForAnimation(rightAnimator, 0, 1f);
      // ChangeState runs between the hide and show animations and sets rightPanelState, which the
      // second switch reads.
      ChangeState(weaponCellView);
      switch(rightPanelState) {
        case RightPanelState.Achivement:
        rightAnimator.Play("ShowAchivement",0,0);
        yield return null;
        yield return new Shared.WaitForAnimation(rightAnimator, 0 ,1f);
        // Runs only after the achievement panel is fully shown; WeaponCatalogScene passes the
        // gauges' ChildrenAnimation here.
        achivemantAnim();
        break;
        case RightPanelState.detail:
        weaponDetailView.Show(weaponCellView);
        rightAnimator.Play("ShowDetail" ,0 ,0);
        yield return null;
        yield return new Shared.WaitForAnimation(rightAnimator, 0, 1f);
        weaponDetailView.AnimSet(true);
        break;
      }
      App.layer.modal.HideBlankModal();
    }

    /// <summary>
    /// Toggles the selection. For example, with nothing selected, clicking code 7 focuses 7 and
    /// shows details. Clicking 7 again clears the selection to 0 and returns to Achievement.
    /// Clicking 9 while 7 is selected moves focus to 9 and stays on details.
    /// </summary>
    private void ChangeState(WeaponCellView weaponCellView) {
      // Only cells that exist under this transform right now are refocused; cells created later
      // get their focus from OnInitCell.
      var currentCells = transform.GetComponentsInChildren<WeaponCellView>();
      if(selectedWeaponCell != null) {
        selectedWeaponCell.UnFocus();
        if(selectedWeaponCode == weaponCellView.weaponVO.code) {
          selectedWeaponCell = null;
          selectedWeaponCode = 0;
          rightPanelState = RightPanelState.Achivement;
          foreach(var cell in currentCells) {
            cell.UnFocus();
          }
          return;
        }
      }
      selectedWeaponCell = weaponCellView;
      selectedWeaponCode = weaponCellView.weaponVO.code;
      foreach(WeaponCellView cell in currentCells) {
        if(cell.weaponVO.code == selectedWeaponCode) cell.Focus();
        else cell.UnFocus();
      }
      rightPanelState = RightPanelState.detail;
    }
  }
}
