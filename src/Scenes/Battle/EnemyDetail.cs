/*
 * Enemy variant of a detail row. It binds an enemy unit and its name label, and it rebuilds buff
 * and debuff icons from a TurnInitEnemy the same way the player version does from a
 * TurnInitPlayer. Clicking an icon clears selection across the owning description, marks that icon
 * and fills the shared buff detail panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.Battle;
using Core.Battle.Message;

namespace Scenes.Battle
{
  public class EnemyDetail : PlayerDetail
  {
    [SerializeField]
    private Text enemyName;

    public EnemyUnit enemyUnit { get; private set; }

    /// <summary>
    /// The row is activated only for a non-empty name and is never deactivated here, so a slot that
    /// was once shown stays visible after a later call with an empty name.
    /// </summary>
    public void SetEnemyUnit(EnemyUnit enemyUnit)
    {
      this.enemyUnit = enemyUnit;
      enemyName.text = enemyUnit.name;
      if (enemyUnit.name != string.Empty)
      {
        gameObject.SetActive(true);
      }
    }

    protected override void ShowBuffDetail(BuffIcon icon)
    {
      // 詳細を表示.
      var title = icon.buff.type.GetBuffInfo();
      var detail = icon.buff.type.GetBuffDetail();
      _description.HideAllSelected();
      icon.selected = true;
      _description.buffDetail.Init(icon.iconTex, title, detail, icon.validUntil);
    }

    protected override void ShowDebuffDetail(BuffIcon icon)
    {
      // 詳細を表示.
      var title = icon.debuff.type.GetDebuffInfo();
      var detail = icon.debuff.type.GetDebuffDetail();
      _description.HideAllSelected();
      icon.selected = true;
      _description.buffDetail.Init(icon.iconTex, title, detail, icon.validUntil);
    }

    /// <summary>
    /// Rebuilds all icons for the turn. maxIndex is the longer row divided by 5, rounded up, so 12
    /// buffs and 3 debuffs give 3.
    /// </summary>
    public void SetTurnInitInfo(TurnInitEnemy turnInitEnemy, int currentTurn)
    {
      // Old icons are removed first so the rows hold only this turn's entries. When both lists are
      // empty, maxIndex becomes 0 and the empty label is shown instead.
      ClearBuffArea();

      if (turnInitEnemy.buffs.Any() || turnInitEnemy.debuffs.Any())
      {
        var buffSize = turnInitEnemy.buffs.Count;
        var debuffSize = turnInitEnemy.debuffs.Count;
        var size = buffSize > debuffSize ? buffSize : debuffSize;
        maxIndex = (size + 4) / 5;

        foreach(var buffInfo in turnInitEnemy.buffs)
        {
          var buff = Instantiate(buffPrefab).GetComponent<BuffIcon>();

          buff.Init(_iconAssets.buff, buffInfo, currentTurn, ShowBuffDetail);

          buff.transform.SetParent(buffArea, false);
          buff.gameObject.SetActive(true);
        }

        foreach (var debuffInfo in turnInitEnemy.debuffs)
        {
          var debuff = Instantiate(debuffPrefab).GetComponent<BuffIcon>();

          // Debuff icons also take their asset source from _iconAssets.buff, so Init must have run
          // with an IconAssets whose Start has already assigned it.
          debuff.Init(_iconAssets.buff, debuffInfo, currentTurn, ShowDebuffDetail);

          debuff.transform.SetParent(debuffArea, false);
          debuff.gameObject.SetActive(true);
        }
        empty.gameObject.SetActive(false);
      }
      else
      {
        maxIndex = 0;
        empty.gameObject.SetActive(true);
      }
    }
  }
}
