/*
 * Shows the items an evolution needs, with rarity and max level before and after. Init stores the
 * unit, the player's owned items and the scene, and binds the evolve button. PutUnit then fills
 * item slots, rarity rows and levels, and enables the button from can_evolve.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Scenes.Item;
using Shared;
using Shared.Modal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitEvolveItemsView : BaseScript
  {
    [SerializeField]
    private List<UnitEvolveRequireItemView> requireItems;

    [SerializeField]
    private List<Image> fromEvolveBlanks;

    [SerializeField]
    private List<Image> toEvolveBlanks;

    [SerializeField]
    private Number fromLevel;

    [SerializeField]
    private Number toLevel;

    [SerializeField]
    private Button evolveButton;

    private UnitScene scene;
    private List<ItemVO> itemVOs;
    private UnitVO unitVO;

    public UnitEvolveItemsView()
    {
    }

    public void Init(UnitVO unitVO, List<ItemVO> itemVOs, UnitScene scene, UnityAction onSelect)
    {
      this.scene = scene;
      this.unitVO = unitVO;
      this.itemVOs = itemVOs;
      evolveButton.SetListener(onSelect);
    }

    public void PutUnit(UnitShowEvolveResVO vo, List<Sprite> itemIcons, GameObject bodyPrefab)
    {
      ShowRequireItems(vo.evolve_items, itemIcons);

      UnitUtil.ShowEvolves(fromEvolveBlanks, (int)unitVO.rarity_type, (int)unitVO.max_rarity_type);
      // Both rows use the unit's current rarity and max rarity; only the trailing true tells
      // UnitUtil to draw the after-evolution row.
      UnitUtil.ShowEvolves(toEvolveBlanks, (int)unitVO.rarity_type, (int)unitVO.max_rarity_type, true);

      fromLevel.SetNum(unitVO.max_level);
      // The target level comes from the response's unit, while the current level and rarity use
      // the unit stored by Init.
      toLevel.SetNum(vo.unit.after_evolve_max_level);

      evolveButton.SetInteractable(unitVO.can_evolve);
    }

    private void ShowRequireItems(List<ItemVO> evolveItemVOs, List<Sprite> itemIcons)
    {
      for (int i = 0; i < requireItems.Count; i++)
      {
        // For each requirement, the owned count is found by code among the player's items, or 0
        // when absent. Owning 4 of an item that needs 5 passes num 4. Slots beyond the requirement
        // count are shown empty.
        if (evolveItemVOs.Count > i)
        {
          var found = itemVOs.Find(vo => vo.code == evolveItemVOs[i].code);
          int num = found == null ? 0 : found.num;
          requireItems[i].SetActive(true);
          // Icons are matched by index; a missing one is null in its own slot.
          requireItems[i].PutItem(evolveItemVOs[i], itemIcons[i], scene, num);
        }
        else
        {
          requireItems[i].ShowEmptyItem();
        }
      }
    }
  }
}
