/*
 * Fills the EX and normal ability labels from a UnitVO through one shared helper; only the EX
 * ability has a level label.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitDetailAbilityView : BaseScript
  {
    // EX
    [SerializeField]
    private Text exAbilityName;

    [SerializeField]
    private Text exAbilityLevel;

    [SerializeField]
    private Text exAbilityDescription;

    // 通常
    [SerializeField]
    private Text abilityName;

    [SerializeField]
    private Text abilityDescription;

    public UnitDetailAbilityView()
    {
    }

    public void Init(UnitVO unitVO)
    {
      ShowAbilityDetail(unitVO.sp_battle_ability, exAbilityName, exAbilityDescription, exAbilityLevel);
      ShowAbilityDetail(unitVO.battle_ability, abilityName, abilityDescription);
    }

    /// <summary>
    /// A null ability returns early and leaves its labels as they were. abilityLevel defaults to
    /// null, so the normal ability skips the level line; an EX ability at level 3 shows "Lv.3".
    /// </summary>
    private void ShowAbilityDetail(UnitAbilityVO unitAbilityVO, Text name, Text description, Text abilityLevel = null)
    {
      if (unitAbilityVO == null)
        return;
      name.text = unitAbilityVO.name;
      description.text = unitAbilityVO.description;
      if (abilityLevel != null)
        abilityLevel.text = string.Format("Lv.{0}", unitAbilityVO.level);
    }
  }
}
