/*
 * Fills a fixed set of inspector-assigned item slots from a list of item data. Init must pass
 * scene assets to every slot before ShowEventItems pairs slots and items by index.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using System;

namespace Scenes.Home
{
    public class EventItemsView : BaseScript
    {
        [SerializeField]
        private List<EventItemView> eventItemViews;

        public void Init(SceneAssets sceneAssets)
        {
            foreach (var view in eventItemViews)
            {
                view.Init(sceneAssets);
            }
        }

        public void ShowEventItems(List<ItemVO> eventItemVOs)
        {
            for (var i = 0; i < eventItemViews.Count; i++)
            {
                var view = eventItemViews[i];
                // Slots past the item count are hidden, and items past the slot count are not
                // shown; for example, 3 slots and 5 items shows the first 3.
                if (i < eventItemVOs.Count)
                {
                    view.SetItemWithShow(eventItemVOs[i]); 
                }
                else
                {
                    view.Hide();
                }
            }
        }
    }
}
