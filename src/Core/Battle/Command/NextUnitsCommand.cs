/*
 * Battle command "next_units". selected_unit_ids starts as an empty list, which callers fill
 * before sending.
 */
using System;
using System.Collections.Generic;
namespace Core.Battle.Command
{
  [Serializable()]
  public class NextUnitsCommand : BattleCommand
  {
    public List<int> selected_unit_ids;
    public NextUnitsCommand() : base("next_units")
    {
      selected_unit_ids = new List<int>();
    }
  }
}
