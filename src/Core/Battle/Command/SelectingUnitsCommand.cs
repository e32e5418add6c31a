/*
 * Battle command "selecting_units". It keeps the given list itself rather than a copy, so later
 * changes to that list appear in the JSON.
 */
using System;
using System.Collections.Generic;
namespace Core.Battle.Command
{
  [Serializable()]
  public class SelectingUnitsCommand : BattleCommand
  {
    public List<int> selecting_unit_ids;
    public SelectingUnitsCommand(List<int> unit_ids) : base("selecting_units")
    {
      selecting_unit_ids = unit_ids;
    }
  }
}
