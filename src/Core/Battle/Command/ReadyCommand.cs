/*
 * Battle command "ready" that carries only the command name, with no other fields.
 */
using System;
namespace Core.Battle.Command
{
  [Serializable()]
  public class ReadyCommand : BattleCommand
  {
    public ReadyCommand() : base("ready")
    {
    }
  }
}
