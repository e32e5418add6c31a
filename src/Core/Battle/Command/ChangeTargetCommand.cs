/*
 * Battle command "change_target" that sends the chosen target as target_id.
 */
using System;
namespace Core.Battle.Command
{
  [Serializable()]
  public class ChangeTargetCommand : BattleCommand
  {
    public int target_id;
    public ChangeTargetCommand(int target_id) : base("change_target")
    {
      this.target_id = target_id;
    }
  }
}
