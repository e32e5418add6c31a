/*
 * Fills the item detail panel from one ItemVO: name, description, an icon cell without name or
 * attribute icon, owned and maximum counts, and a detail button shown only for dungeon items. The
 * button opens an ItemDungeonListWindow with the stored item, icon and the scene's sound source,
 * so SetData must run before it can be clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;
using Shared.Modal;
using Scenes.Home;

namespace Scenes.Item
{
  public class ItemStatusView : BaseScript
  {
    [SerializeField] Text itemName;
    [SerializeField] ItemCellView itemCell;
    [SerializeField] Number hasNum;
    [SerializeField] Number limitNum;
    [SerializeField] Text description;
    [SerializeField] Button detailButton;
    [SerializeField] GameObject itemDungeonListPrefab;

    ItemVO itemVO;
    Sprite icon;
    ItemScene scene;

    public void SetData(ItemVO itemVO, Sprite icon, ItemScene scene)
    {
      this.itemVO = itemVO;
      this.icon = icon;
      this.scene = scene;
      itemName.text = itemVO.name;
      description.text = itemVO.description;
      itemCell.SetData(itemVO, icon, false);
      itemCell.HideAttrIcon();
      itemCell.HideName();

      // ユニット欠片はフレームを表示しない
      if (itemCell.itemVO.item_type == ItemType.UnitPiece)
      {
        itemCell.HideFrame();
      }
      else
      {
        itemCell.ShowFrame();
      }

      // The listener is set again on each SetData, and the click handler reads the fields stored
      // above rather than the arguments.
      detailButton.SetListener(OnClickButton);
      hasNum.SetNum(itemVO.num);
      limitNum.SetNum(itemVO.max_num);

      if (itemVO.is_dungeon_item)
      {
        detailButton.SetActive(true);
      }
      else
      {
        detailButton.SetActive(false);
      }
    }

    void OnClickButton()
    {
      var window = BaseWindow.BuildFromPrefab<ItemDungeonListWindow>(itemDungeonListPrefab);
      window.Open(itemVO, icon, scene.criSource);
    }

    public void Show()
    {
      SetActive(true);
    }

    public void Hide()
    {
      SetActive(false);
    }
  }
}
