/*
 * Title selection step of the tutorial. Init fills a fixed set of prebuilt cells with the offered
 * titles, and the decide button stays disabled until a cell is tapped. SelectTitle keeps a single
 * focused cell, and the decide button passes that cell's title to the callback.
 */
using System.Collections.Generic;
using Jalriren;
using Core;
using Core.VO;
using Scenes.Profile;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Tutorial
{
  public class TutorialTitleSelectView : BaseScript
  {
    [SerializeField] private Button backButton;
    [SerializeField] private Button decideButton;
    [SerializeField] private List<TitleListCellView> titleCells;

    private TitleListCellView selectedTitleCell;
    private string inputName;
    private SceneAssets _assets;

    public TutorialTitleSelectView() : base()
    {
    }

    public void Init(System.Action<TitleVO> onClick, List<TitleVO> titles, SceneAssets assets)
    {
      _assets = assets;

      // Titles beyond the number of cells are not shown, and extra cells are hidden. For example,
      // with 6 cells and 4 titles, cells 4 and 5 are deactivated.
      for (int i = 0; i < titleCells.Count; i++)
      {
        if (titles.Count > i)
        {
          titleCells[i].Init(SelectTitle);
          titleCells[i].SetData(titles[i], _assets.Find<Sprite>(titles[i].icon_path), -1, -1);
          titleCells[i].SetActive(true);
        }
        else
        {
          titleCells[i].SetActive(false);
        }
      }

      decideButton.SetInteractable(false);
      decideButton.SetListener(() => onClick(selectedTitleCell.vo));
      backButton.SetListener(Hide);
    }

    public void Show()
    {
      SetActive(true);
    }

    private void SelectTitle(TitleListCellView cell)
    {
      decideButton.SetInteractable(true);
      if (selectedTitleCell != null)
      {
        selectedTitleCell.Unfocus();
      }
      selectedTitleCell = cell;
      selectedTitleCell.Focus();
    }

    public void Hide()
    {
      SetActive(false);
    }
  }
}
