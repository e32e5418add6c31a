/*
 * Battle command named "auto" that carries no extra fields.
 */
using System;
namespace Core.Battle.Command
{
  [Serializable()]
  public class AutoCommand : BattleCommand
  {
    public AutoCommand() : base("auto")
    {
    }
  }
}
