/*
 * Manages selection for a grid of item cells shown by the ItemListParentView on the same
 * GameObject. It sets the grid to five columns, styles each cell as it is created, and keeps at
 * most one focused cell, whose item is passed to the caller's click handler. UpdateList redraws
 * the grid through the shared list filter and drops the selection when its item is no longer
 * displayed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Scenes.Item
{
  public class ItemListView : BaseScript
  {
    private const int ColNum = 5;
    private SceneAssets assets;
    /// <summary>
    /// Read through GetComponent on every access, so ItemListParentView must sit on this same
    /// GameObject.
    /// </summary>
    private ItemListParentView listParentView { get { return GetComponent<ItemListParentView>(); } }
    private ItemCellView selectedItemCellView;
    private UnityAction<ItemVO> onClick;

    public void Init(SceneAssets assets, UnityAction<ItemVO> onClick)
    {
      // Creates the shared list filter on first use so UpdateList always has one to pass to Show.
      if (App.core.itemListConditionInfo == null)
      {
        App.core.itemListConditionInfo = new ItemListConditionInfo();
      }
      this.assets = assets;
      this.onClick = onClick;
      selectedItemCellView = null;
      listParentView.onInit = OnInitListItem;
      listParentView.onClick = OnClickListItem;
    }

    public void SetItemVOs(List<ItemVO> itemVOs)
    {
      listParentView.Init(itemVOs, ColNum, assets);
    }

    // アイテムを消費して選択解除、リストの更新
    public void UpdateItemVOs(List<ItemVO> itemVOs)
    {
      listParentView.UpdateItemVOs(itemVOs);
      UnSelect();
    }

    public void UnSelect()
    {
      if (selectedItemCellView != null)
      {
        selectedItemCellView.UnFocus();
      }
      selectedItemCellView = null;
    }

    public void UpdateList()
    {
      var itemVO = selectedItemCellView != null ? selectedItemCellView.itemVO : null;

      listParentView.Show(App.core.itemListConditionInfo, itemVO);

      // 非表示になった場合は選択されたアイテムをなくす
      if (itemVO != null && !listParentView.IsDisplay(itemVO))
      {
        selectedItemCellView = null;
      }
    }

    // リスト表示時の初期化
    void OnInitListItem(ItemCellView itemCellView)
    {
      itemCellView.HideAttrIcon();
      itemCellView.ShowName();

      // ユニット欠片はフレームを表示しない
      if (itemCellView.itemVO.item_type == ItemType.UnitPiece)
      {
        itemCellView.HideFrame();
      }
      else
      {
        itemCellView.ShowFrame();
      }
    }

    void OnClickListItem(ItemCellView itemCellView)
    {
      if (selectedItemCellView != null)
      {
        selectedItemCellView.UnFocus();
      }
      selectedItemCellView = itemCellView;
      selectedItemCellView.Focus();

      // ステータス画面に選択したアイテム情報を表示
      onClick(selectedItemCellView.itemVO);
      // Redrawing right after the click passes the new selection to Show.
      UpdateList();
    }
  }
}
