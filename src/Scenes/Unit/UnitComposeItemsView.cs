/*
 * Manages the item grid used to pick an item for unit composition. Init wires the list callbacks
 * and the filter, SetItemVOs builds the grid, and tapping a cell makes it the single selection and
 * hands its item to the put-item dialog. The filter conditions live on App.core, so they persist
 * across uses of this view. The selection is held both as a cell and as its item; UpdateList
 * redraws with the current filter and drops the selection when the filter hides that item.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Scenes.Item;
using UnityEngine;

namespace Scenes.Unit
{
  /// <summary>
  /// 強化合成で使うアイテムの選考画面で使われる
  /// </summary>
  public class UnitComposeItemsView : BaseScript
  {
    [SerializeField] private UnitComposePutItemDialogView putItemView;
    [SerializeField] private ItemListFilterView itemListFilterView;

    private UnitVO unitVO;
    private UnitScene scene;
    private SceneAssets assets;
    private UnitComposeItemListParentView listParentView
    {
      get { return GetComponent<UnitComposeItemListParentView>(); }
    }

    private const int ColNum = 5;

    private ItemCellView selectedItemCellView = null;
    public ItemVO selectedItemVO { get; private set; } = null;

    public void Init(UnitVO unitVO, UnitScene scene, SceneAssets assets)
    {
      // Created only once, so a filter chosen earlier survives later Init calls.
      if (App.core.unitComposeItemListConditionInfo == null)
      {
        App.core.unitComposeItemListConditionInfo = new ItemListConditionInfo();
      }

      this.unitVO = unitVO;
      this.scene = scene;
      this.assets = assets;
      this.selectedItemCellView = null;
      this.selectedItemVO = null;
      // Init must run before SetItemVOs so these handlers are in place when the list is built.
      listParentView.onInit = OnInitListItem;
      listParentView.onClick = OnClickListItem;
      listParentView.onLongTap = OnLongTapListItem;
      itemListFilterView.Init(OnSelectItemFilter, App.core.unitComposeItemListConditionInfo);
    }

    /// <summary>
    /// アイテム一覧の設定
    /// </summary>
    public void SetItemVOs(List<ItemVO> itemVOs)
    {
      listParentView.Init(itemVOs, ColNum, assets);
    }

    /// <summary>
    ///  所持数を見て自動で一覧生成する用
    /// </summary>
    public void UpdateItemVOs(List<ItemVO> itemVOs)
    {
      listParentView.UpdateItemVOs(itemVOs);
      // The selection is cleared whenever the item list is refreshed.
      UnSelect();
    }

    /// <summary>
    /// 選択を解除する
    /// </summary>
    public void UnSelect()
    {
      if (selectedItemCellView != null)
      {
        selectedItemCellView.UnFocus();
      }

      selectedItemCellView = null;
      selectedItemVO = null;
    }

    /// <summary>
    /// ユニット数情報などで一覧を更新する
    /// </summary>
    public void UpdateList()
    {
      listParentView.Show(App.core.unitComposeItemListConditionInfo, selectedItemVO);
      // 一番先に選んでいたアイテムが非表示になった時、要素を未選択にしてしまうケース
      if (selectedItemVO != null && !listParentView.IsDisplay(selectedItemVO))
      {
        selectedItemCellView = null;
        selectedItemVO = null;
        putItemView.RemoveItem();
      }
    }

    /// <summary>
    /// リストを初期化する
    /// </summary>
    /// <param name="itemCellView">初期化するView</param>
    private void OnInitListItem(ItemCellView itemCellView)
    {
      // Focus is restored by item id rather than by cell. The cell showing the selected item is
      // focused again, and cells for items with a count of 0 are deactivated.
      var selectedItemVOId = selectedItemVO != null ? selectedItemVO.id : 0;
      if (selectedItemCellView != null && selectedItemVOId == itemCellView.itemVO.id)
      {
        itemCellView.Focus();
      }
      else if (itemCellView.itemVO.num == 0)
      {
        itemCellView.Activate(false);
      }

      // EXP効果ボーナスの表示
      if (unitVO.attribute_type == itemCellView.itemVO.attribute_type)
      {
        itemCellView.ShowEXPBonus();
      }
      else
      {
        itemCellView.HideEXPBonus();
      }
    }

    /// <summary>
    /// アイテムタップ時のイベント
    /// </summary>
    /// <param name="itemCellView">選んだItemCellView</param>
    private void OnClickListItem(ItemCellView itemCellView)
    {
      scene.cri.Play(5);
      if (selectedItemCellView != null)
      {
        int selectedItemVOId = selectedItemVO != null ? selectedItemVO.id : 0;
        // Tapping the item that is already selected keeps it focused instead of switching focus
        // off and on.
        if (selectedItemVOId != itemCellView.itemVO.id)
        {
          selectedItemCellView.UnFocus();
        }
      }

      selectedItemCellView = itemCellView;
      selectedItemVO = selectedItemCellView.itemVO;
      selectedItemCellView.Focus();
      putItemView.PutItem(itemCellView.itemVO);
      putItemView.Show();
      // Redraws the list with the new selection passed in.
      UpdateList();
    }

    /// <summary>
    /// Longタップ
    /// </summary>
    /// <param name="itemCellView">長押しされたItemCellView</param>
    private void OnLongTapListItem(ItemCellView itemCellView)
    {
    }

    /// <summary>
    /// フィルタボタンを押して完了した時の処理
    /// </summary>
    /// <param name="conditionInfo">フィルタの条件</param>
    private void OnSelectItemFilter(ItemListConditionInfo conditionInfo)
    {
      // Stored on App.core, so the next Init reuses these conditions.
      App.core.unitComposeItemListConditionInfo = conditionInfo;
      UpdateList();
    }
  }
}
