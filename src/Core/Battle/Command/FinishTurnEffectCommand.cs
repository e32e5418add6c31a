/*
 * Battle command "finish_turn_effect" that carries only the command name.
 */
using System;
namespace Core.Battle.Command
{
  [Serializable()]
  public class FinishTurnEffectCommand : BattleCommand
  {
    public FinishTurnEffectCommand() : base("finish_turn_effect")
    {
    }
  }
}
