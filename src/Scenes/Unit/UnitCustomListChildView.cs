/*
 * Fills one row of the custom grid. Each cell parent at index i takes the custom whose column is i
 * + 1 and gets a cell prefab spawned under it. Created cells are appended to the caller's shared
 * customViews list. Clicks are forwarded to the stored onClick with the cell's VO.
 */
using Core;
using Core.VO;
using Shared;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.Unit
{
    public class UnitCustomListChildView : BaseScript
    {
        [SerializeField] List<GameObject> cellParents;
        [SerializeField] GameObject cellPrefab;

        private UnityAction<UnitCustomMasterVO> onClick;

        public void SetCells(List<UnitCustomMasterVO> customVOs, UnityAction<UnitCustomMasterVO> onClick, List<UnitCustomButtonView> customViews)
        {
            this.onClick = onClick;
            for (int i = 0; i < cellParents.Count; i++)
            {
                // Only the first VO per column is used, and columns beyond the number of cell
                // parents get no cell.
                UnitCustomMasterVO cellVO = customVOs.FirstOrDefault(v => v.column == i + 1);
                if (cellVO != null)
                {
                    UnitCustomCellView view = cellParents[i].AddPrefab<UnitCustomCellView>(cellPrefab);
                    view.SetVO(cellVO);
                    // SetData is given CellInit, so each cell runs InitButton as it is set up.
                    view.SetData(CellInit, OnClickCell);
                    customViews.Add(view);
                }
            }
        }

        public void CellInit(UnitCustomCellView cell)
        {
            cell.InitButton();
        }

        public void OnClickCell(UnitCustomCellView cell)
        {
            onClick(cell.customVO);
        }
    }
}
