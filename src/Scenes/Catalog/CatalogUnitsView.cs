/*
 * Sets up the catalog's unit list with six units per row and shows it at once, sorted by code
 * ascending.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Scenes.Unit;
using UnityEngine.Events;

namespace Scenes.Catalog
{
    public class CatalogUnitsView : BaseScript
    {
        private const int COL_NUM = 6;

        public CatalogListParentView listParentView
        {
            get { return GetComponent<CatalogListParentView>(); }
        }

        public void Init(List<UnitVO> unitVOs, SceneAssets sceneAssets, UnityAction<CatalogUnitCellView> onClick,
            UnityAction<CatalogUnitCellView> onInit = null)
        {
            // The callbacks go in as onInit then onClick, the reverse of this method's parameter
            // order.
            listParentView.Init(unitVOs, COL_NUM, sceneAssets, onInit, onClick);
            UpdateList();
        }

        private void UpdateList()
        {
            // Only sort and order are set; the filter flags keep the defaults of a new
            // UnitListConditionInfo.
            var info = new Unit.UnitListConditionInfo();
            info.sortType = SortType.Code;
            info.orderType = OrderType.Asc;
            listParentView.Show(info);
        }
    }
}
