/*
 * Fills one row of item cells from an ItemListInfo, pairing the n-th cell with the n-th item and
 * icon. Cells with an item get its data and callbacks and are focused when its id equals the
 * selected id, then shown. Leftover cells, as in a short last row, are cleared and hidden.
 */
using UnityEngine;

namespace Scenes.Item
{
    public class ItemListChildView : Shared.TableViewCell<ItemListInfo>
    {
        [SerializeField] System.Collections.Generic.List<ItemCellView> cells;

        public override void UpdateContent(ItemListInfo info)
        {
            for (var index = 0; index < cells.Count; index++)
            {
                var cell = cells[index].GetComponent<ItemCellView>();
                if (info.items.Count > index)
                {
                    cell.SetData(info.items[index], info.icons[index], true, info.onInit, info.onClick, info.onLongTap);
                    if (info.SelectedItemId == info.items[index].id)
                    {
                        cell.Focus();
                    }
                    else
                    {
                        cell.UnFocus();
                    }

                    cell.SetActive(true);
                }
                else
                {
                    cell.Clear();
                    cell.SetActive(false);
                }
            }
        }
    }
}
