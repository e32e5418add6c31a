/*
 * Builds the custom selection screen, made of a strip of special buttons and a grid of rows of
 * custom cells. Show removes the old children, rebuilds both parts and collects every created
 * button into customViews. StartIconsAnimation and UpdateAll later walk that list. The onClick
 * given to Show is passed down to every special button and grid cell, and UpdateAll refreshes
 * existing buttons in place by matching codes without rebuilding.
 */
using Core;
using Core.VO;
using Scenes.Unit;
using Shared;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.Unit
{
    public class UnitCustomListView : BaseScript
    {
        [SerializeField] GameObject SpecialButtonsParent;
        [SerializeField] GameObject SpecialButtonPrefab;
        [SerializeField] GameObject listParent;
        [SerializeField] GameObject childViewPrefab;

        private UnityAction<UnitCustomMasterVO> onClick;
        private List<UnitCustomButtonView> customViews;

        public void Show(int maxRow, List<UnitCustomMasterVO> customList, UnityAction<UnitCustomMasterVO> onClick)
        {
            this.onClick = onClick;
            // Show makes a new list each time, so buttons from a previous Show are no longer
            // tracked.
            customViews = new List<UnitCustomButtonView>();
            CreateSpecialButtons(customList);
            CreateCellList(maxRow, customList);
        }

        public void StartIconsAnimation()
        {
            foreach (var custom in customViews)
            {
                // Only customs that are available and not yet applied get focused.
                if (custom.customVO.can_custom && !custom.customVO.has_custom) custom.Focus();
            }
        }

        private void CreateSpecialButtons (List<UnitCustomMasterVO> customList)
        {
            foreach (Transform item in SpecialButtonsParent.transform)
            {
                // Old special buttons are removed before new ones are added, so repeated Shows do
                // not pile up buttons.
                Destroy(item.gameObject);
            }

            // Specials come from the same list as the grid cells, filtered by isSpecialCustom.
            List<UnitCustomMasterVO> specials = customList.Where(vo => vo.isSpecialCustom).ToList();
            for (int i = 0; i < specials.Count; i++)
            {
                GameObject button = SpecialButtonsParent.AddPrefab(SpecialButtonPrefab);

                // Each button shows its own special, even when specials share a custom_type.
                UnitCustomMasterVO cellVO = specials[i];
                if (cellVO != null)
                {
                    UnitCustomSpecialButtonView buttonView = button.GetComponent<UnitCustomSpecialButtonView>();
                    buttonView.SetVO(cellVO);
                    // SetData runs SpecialInit last, so each button calls InitButton as it is
                    // created.
                    buttonView.SetData(SpecialInit, OnClickSpecial);
                    customViews.Add(buttonView);
                }
            }
        }

        private void SpecialInit(UnitCustomSpecialButtonView buttonView)
        {
            buttonView.InitButton();
        }

        private void OnClickSpecial(UnitCustomSpecialButtonView buttonView)
        {
            onClick(buttonView.customVO);
        }

        private void CreateCellList(int maxRow, List<UnitCustomMasterVO> customList)
        {
            foreach (Transform child in listParent.transform)
            {
                Destroy(child.gameObject);
            }

            // Rows are numbered from 1. A child view is added for every row, including rows with
            // no customs, so each row keeps its place in the layout.
            for (int i = 1; i <= maxRow; i++)
            {
                GameObject child = listParent.AddPrefab(childViewPrefab);

                List<UnitCustomMasterVO> cellList = customList.Where(vo => vo.row == i).ToList();
                if (cellList.Count > 0)
                {
                    UnitCustomListChildView view = child.GetComponent<UnitCustomListChildView>();
                    view.SetCells(cellList, onClick, customViews);
                }
            }

            var rt = listParent.GetComponent<RectTransform>();
            // Content height grows by 144 per row, so maxRow 3 gives 960 by 432.
            rt.sizeDelta = new Vector2(960f, maxRow * 144f);
        }
        
        public void UpdateAll(int maxRow, List<UnitCustomMasterVO> customList)
        {
            foreach (var master in customList)
            {
                // Customs with no button on screen are skipped; for matches, only the VO and the
                // button state change.
                var view = customViews.FirstOrDefault(v => v.customVO.code == master.code);
                if (view != null)
                {
                    view.customVO = master;
                    view.InitButton();
                }
            }
        }
    }
}
