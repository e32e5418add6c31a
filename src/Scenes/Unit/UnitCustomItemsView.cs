/*
 * Fills a fixed set of required-item slots for a custom and shows the owned count beside each
 * item. Init stores the scene and the owned items and starts the view hidden. UpdateItemVOs
 * replaces the owned list that later Shows read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Core.VO;
using Core;

namespace Scenes.Unit
{
    public class UnitCustomItemsView : BaseScript
    {
        [SerializeField] List<UnitCustomRequireItemView> requireItems;
        [SerializeField] Text noItemText;

        UnitScene scene;
        private List<ItemVO> itemVOs;

        public void Init(UnitScene scene, List<ItemVO> itemVOs)
        {
            this.scene = scene;
            this.itemVOs = itemVOs;
            SetActive(false);
        }

        public void UpdateItemVOs(List<ItemVO> vos)
        {
            itemVOs = vos;
        }

        public void Show(UnitCustomMasterVO vo, List<Sprite> itemIcons)
        {
            ShowRequireItems(vo.require_items, itemIcons);
            SetActive(true);
        }

        private void ShowRequireItems(List<ItemVO> requireItemVOs, List<Sprite> itemIcons)
        {
            for (int i = 0; i < requireItems.Count; i++)
            {
                if (requireItemVOs.Count > i)
                {
                    // The owned count comes from the owned item with a matching code, so a
                    // required item the player lacks counts as 0. The icon list is indexed in step
                    // with the required items.
                    var itemVO = itemVOs.Find(vo => vo.code == requireItemVOs[i].code);
                    int itemNum = itemVO == null ? 0 : itemVO.num;
                    requireItems[i].SetActive(true);
                    requireItems[i].PutItem(requireItemVOs[i], itemIcons[i], scene, itemNum);
                }
                else
                {
                    // Slots past the required count are hidden and blanked, so they show nothing
                    // left from an earlier custom.
                    requireItems[i].SetActive(false);
                    requireItems[i].ShowEmptyItem();
                }
            }
            // The no-item text shows only when nothing is required.
            noItemText.SetActive(requireItemVOs.Count == 0);
        }
    }
}
