/*
 * Battle command "finish_init_effect"; player_num is serialized too and stays 0 unless a caller
 * sets it.
 */
using System;

namespace Core.Battle.Command
{
  [Serializable()]
  public class FinishInitEffectCommand : BattleCommand
  {
    public int player_num;
    public FinishInitEffectCommand() : base("finish_init_effect")
    {
    }
  }
}
