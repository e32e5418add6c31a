/*
 * Builds and animates the grid of login bonus day cells. Each reward becomes a cell placed into a
 * row object. Show, ShowWithAnimation and Hide apply to every cell, and the animated version is
 * staggered by a fixed gap. PressStamp stamps today's cell after freezing the layout so that the
 * cell draws on top.
 */
namespace Scenes.Home
{

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

[RequireComponent(typeof(VerticalLayoutGroup))]
public class LoginBonusRewardList : BaseScript {
  [SerializeField] private List<LoginBonusRewardCell> _cells;
  [SerializeField] private float _cellTransitionGapDuration;
  [SerializeField] private int _columnNum;
  [SerializeField] private List<GameObject> _rowObjects;
  [SerializeField] private GameObject _cellPrefab;

  private SceneAssets _sceneAssets;

  public void Init(LoginBonusVO vo, SceneAssets sceneAssets) {
    _sceneAssets = sceneAssets;
    SetData(vo);
  }

  public void SetData(LoginBonusVO vo) {
    _cells = CreateCells(vo);
  }

  private List<LoginBonusRewardCell> CreateCells(LoginBonusVO vo) {
    List<LoginBonusRewardCell> cells = new List<LoginBonusRewardCell>();
    List<RewardVO> rewards = vo.rewards;
    for (int i = 0; i < rewards.Count; i++) {
      LoginBonusRewardCell cell = GetRowObject(i).AddPrefab<LoginBonusRewardCell>(_cellPrefab);
      // A cell's list index is its day, and vo.day is passed as today, which decides each cell's
      // stamp.
      cell.Init(rewards[i], i, vo.day, _sceneAssets);
      cells.Add(cell);
    }
    return cells;
  }

  private GameObject GetRowObject(int cellIndex) {
    // Integer division maps cells to rows: with 4 columns, cell 5 goes to row 1. _rowObjects must
    // hold a row for every group of rewards.
    int index = cellIndex / _columnNum;
    return _rowObjects[index];
  }

  public void Show() {
    foreach (var cell in _cells) {
      cell.Show();
    }
  }

  public void ShowWithAnimation() {
    StartCoroutine(ShowInternal());
  }

  private IEnumerator ShowInternal() {
    foreach (var cell in _cells) {
      cell.ShowWithAnimation();
      yield return new WaitForSeconds(_cellTransitionGapDuration);
    }
  }

  public void Hide() {
    foreach (var cell in _cells) {
      cell.Hide();
    }
  }

  private void EnableLayoutGroups() {
    _rowObjects.Each(r => r.GetComponent<HorizontalLayoutGroup>().enabled = true);
    GetComponent<VerticalLayoutGroup>().enabled = true;
  }

  private void DisableLayoutGroups() {
    _rowObjects.Each(r => r.GetComponent<HorizontalLayoutGroup>().enabled = false);
    GetComponent<VerticalLayoutGroup>().enabled = false;
  }

  public void PressStamp() {
    var cell = GetCellReceivedNow();
    if (cell == null) {
      return;
    }

    // Layout groups are switched off first so that the sibling reordering below changes only draw
    // order and does not move cells.
    DisableLayoutGroups();

    // Moving the row and then the cell to the end of their parents draws today's cell above its
    // neighbours during the stamp animation.
    cell.transform.parent.transform.SetAsLastSibling();
    cell.transform.SetAsLastSibling();

    cell.PressStamp();
  }

  public LoginBonusRewardCell GetCellReceivedNow() {
    return _cells.FirstOrDefault(c => c.IsReceivedNow());
  }
}
}
