/*
 * Writes a unit's level, remaining experience, experience bar, HP, attack, three defence values
 * and SP range into Number and Text widgets. Init logs the count of experience master entries and
 * passes the unit to ShowStatus. ShowStatus sets the widgets from the UnitVO in one pass and ends
 * by hiding the two bonus widgets.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitDetailStatusView : BaseScript
  {
    [SerializeField]
    private Number currentLevel;

    [SerializeField]
    private Number maxLevel;

    [SerializeField]
    private Text nextExp;

    [SerializeField]
    private Number unitHp;

    [SerializeField]
    private Number bounsHp;

    [SerializeField]
    private Number unitAttack;

    [SerializeField]
    private Number bonusAttack;

    [SerializeField]
    private List<Image> weaponIcons;

    [SerializeField]
    private List<Image> unitEvolveBlanks;

    [SerializeField]
    private Number defenceRed;

    [SerializeField]
    private Number defenceBlue;

    [SerializeField]
    private Number defenceGreen;

    [SerializeField]
    private Image unitExp;

    [SerializeField]
    private Number _minSp;

    [SerializeField]
    private Number _maxSp;

    public UnitDetailStatusView()
    {
    }

    public void Init(UnitVO unitVO)
    {
      Debug.Log("MasterCount:" + App.core.unitExpMasterVOs.Count);
      ShowStatus(unitVO);
    }

    private void ShowStatus(UnitVO unitVO)
    {
      currentLevel.SetNum(unitVO.level);
      maxLevel.SetNum(unitVO.max_level);
      // Remaining experience is next_exp minus exp. For example, next_exp 500 and exp 320 show "あと
      // 180".
      nextExp.text = string.Format("あと {0}", (unitVO.next_exp - unitVO.exp));
      // The bar fill is worked out by UnitUtil from level, max level and current exp, not from
      // next_exp.
      UnitUtil.SetExpSlider(unitExp, unitVO.level, unitVO.max_level, unitVO.exp);
      unitHp.SetNum(unitVO.hp.total_hp);
      bounsHp.SetNum(unitVO.hp.bless_bonus_hp);
      unitAttack.SetNum(unitVO.power.total_power);
      bonusAttack.SetNum(unitVO.power.bless_bonus_power);

      // Positive defence goes through SetNum. Zero or negative values are passed as their string
      // form through SetNumStr instead, so -5 is sent as "-5" and 0 as "0". Blue and green follow
      // the same rule.
      if (0 < unitVO.defence.red)
        defenceRed.SetNum(unitVO.defence.red);
      else
        defenceRed.SetNumStr(unitVO.defence.red.ToString());
      if (0 < unitVO.defence.blue)
        defenceBlue.SetNum(unitVO.defence.blue);
      else
        defenceBlue.SetNumStr(unitVO.defence.blue.ToString());
      if (0 < unitVO.defence.green)
        defenceGreen.SetNum(unitVO.defence.green);
      else
        defenceGreen.SetNumStr(unitVO.defence.green.ToString());

      _minSp.SetNum(unitVO.sp_min);
      _maxSp.SetNum(unitVO.sp_max);

      // HACK: 未使用のため処理を抑制
      bounsHp.SetActive(false);
      bonusAttack.SetActive(false);
    }
  }
}
