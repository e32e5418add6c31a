/*
 * One table row holding the GardenSelectItem slots found under it when it wakes. UpdateContent
 * fills the first slots from the row's items and hides the rest; for example, four slots with two
 * items fill slots 0 and 1 and hide slots 2 and 3.
 */
using Shared;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Scenes.Garden
{
    public class IconListChildView : TableViewCell<IconListInfo>
    {
        List<GardenSelectItem> items;

        void Awake()
        {
            this.items = this.GetComponentsInChildren<GardenSelectItem>().ToList<GardenSelectItem>();
        }

        public override void UpdateContent(IconListInfo itemData)
        {
            for (var i = 0; i < items.Count; i++)
            {
                var item = this.items[i].GetComponent<GardenSelectItem>();
                if (itemData.items.Count > i)
                {
                    item.SetData(itemData.gardenVO, itemData.items[i], itemData.assets, itemData.onClick, itemData.onSubClick);
                    item.SetActive(true);
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }
    }
}
