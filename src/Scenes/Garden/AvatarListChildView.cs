/*
 * Fills one table row of avatar slots. On Awake it collects the child AvatarSelectItem components,
 * then gives each slot the avatar at the same index in the row's list. Slots past the end of the
 * list are hidden, and GetItems hands the slots to the parent view.
 */
using System.Linq;
using Shared;
using System.Collections.Generic;
using Core.VO;

namespace Scenes.Garden
{
    public class AvatarListChildView : TableViewCell<AvatarListInfo>
    {
        public override void UpdateContent(AvatarListInfo itemData)
        {
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // A row of 4 avatars in a 6-slot cell fills slots 0 to 3 and hides slots 4 and 5.
                if (itemData.vos.Count > i)
                {
                    var vo = itemData.vos[i];
                    var icon = vo.FindIcon(itemData.assets);
                    item.SetData(itemData.unitVO, vo, icon, itemData.onClick);
                    item.SetActive(true);
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }

        void Awake()
        {
            items = GetComponentsInChildren<AvatarSelectItem>().ToList();
        }

        public List<AvatarSelectItem> GetItems()
        {
            return items;
        }

        List<AvatarSelectItem> items;
    }
}
