/*
 * Battle command "init" that carries only the command name, with no other fields.
 */
using System;
namespace Core.Battle.Command
{
  [Serializable()]
  public class InitCommand : BattleCommand
  {
    public InitCommand() : base("init")
    {
    }
  }
}
