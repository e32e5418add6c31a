/*
 * Passes unit catalog data to CatalogUnitsView. A click on an owned unit calls callBack with its
 * code, and a click on an unowned unit shows a notice. Each cell is set active or inactive by its
 * owned flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Core.VO;
using UniRx;

namespace Scenes.Catalog {
  public class UnitCatalogView : BaseScript {
    [SerializeField] private CatalogUnitsView unitsView;
    public void Init(List<UnitVO> catalogUnits, SceneAssets assets, UnityAction<int> callBack) {
      unitsView.Init(catalogUnits, assets, (cell) => { 
        if(cell.unitVO.get_flg) callBack(cell.unitVO.code);
        else App.layer.modal.ShowNoticeMessage("まだ所持していません");
      }, OnInitCell);
    }
    private void OnInitCell(CatalogUnitCellView cellView){
      cellView.Activate(cellView.unitVO.get_flg);
    }
  }
}
