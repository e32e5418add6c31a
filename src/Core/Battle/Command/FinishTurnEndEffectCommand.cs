/*
 * Battle command "finish_turn_end_effect" that carries only the command name.
 */
using System;
namespace Core.Battle.Command
{
  [Serializable()]
  public class FinishTurnEndEffectCommand : BattleCommand
  {
    public FinishTurnEndEffectCommand() : base("finish_turn_end_effect")
    {
    }
  }
}
