/*
 * List parent for the compose item grid that gives every row a fixed height of 92, whatever the
 * index.
 */
using Core;
using Core.VO;
using Scenes.Item;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitComposeItemListParentView : ItemListParentView
  {
    public UnitComposeItemListParentView() : base()
    {
    }

    protected override float CellHeightAtIndex(int index)
    {
      return 92;
    }
  }
}
