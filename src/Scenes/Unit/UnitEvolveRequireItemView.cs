/*
 * One requirement slot: an item cell with owned and required counts and a name, or an empty slot.
 * PutItem stores the scene and icon used later by the click handler. Tapping a dungeon item builds
 * a window from itemDungeonListPrefab and opens it for that item.
 */
using Core;
using Core.VO;
using Scenes.Item;
using Shared;
using Shared.Modal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitEvolveRequireItemView : BaseScript
  {
    [SerializeField]
    private Number itemNum;

    [SerializeField]
    private Number requireItemNum;

    [SerializeField]
    private ItemCellView itemCellView;

    [SerializeField]
    private GameObject nameGroup;

    [SerializeField]
    private Text itemName;

    [SerializeField]
    private GameObject itemDungeonListPrefab;

    private UnitScene scene;

    private Sprite itemIcon;

    public UnitEvolveRequireItemView()
    {
    }

    public void PutItem(ItemVO evolveItemVO, Sprite sprite, UnitScene scene, int num)
    {
      this.scene = scene;
      this.itemIcon = sprite;

      ShowItem(evolveItemVO, num);
      ShowItemName(evolveItemVO.name);
    }

    private void ShowItem(ItemVO evolveItemVO, int num)
    {
      // The owned count is written into the passed ItemVO, so the caller's object changes and the
      // cell reads the count from it.
      evolveItemVO.num = num;
      itemCellView.SetEvolveItem(evolveItemVO, itemIcon, false, OnClickItem);
      itemNum.SetActive(true);
      // Owned must be at least the required count. With 5 of 5 the cell is active and the count
      // uses default colour; with 4 of 5 the cell is inactive and 4 is shown in AppConst.ColorRed.
      if (HasEnoughNum(num, evolveItemVO.required_num))
      {
        itemCellView.Activate(true);
        itemNum.SetNum(evolveItemVO.num);
      }
      else
      {
        itemCellView.Activate(false);
        itemNum.SetNum(evolveItemVO.num, AppConst.ColorRed);
      }
      requireItemNum.SetNum(evolveItemVO.required_num);
    }

    private void OnClickItem(ItemCellView cell)
    {
      // Taps on items that are not dungeon items do nothing. The rest relies on scene and
      // itemIcon, which PutItem set.
      if (!cell.itemVO.is_dungeon_item)
        return;

      scene.cri.Play((int)Jalriren.Cri.CriConsts.SeSystem.Dialogue);
      ItemDungeonListWindow window = BaseWindow.BuildFromPrefab<ItemDungeonListWindow>(itemDungeonListPrefab);
      window.Open(cell.itemVO, itemIcon, scene.cri);
    }

    private void ShowItemName(string itemName)
    {
      nameGroup.SetActive(true);
      this.itemName.text = itemName;
    }

    private bool HasEnoughNum(int num, int requireNum)
    {
      return num >= requireNum;
    }

    public void ShowEmptyItem()
    {
      // Hides the counts and name and deactivates the cell, but keeps the scene and icon stored by
      // an earlier PutItem.
      itemNum.SetActive(false);
      nameGroup.SetActive(false);
      itemCellView.HideInfo();
      itemCellView.Activate(false);
    }
  }
}
