/*
 * Base for battle commands. It holds the command name, serializes itself to JSON, and hands itself
 * to BattleClient.SendCommand when sent. Subclasses pass a name to this constructor and add public
 * fields, which are serialized together with the command name.
 */
using System;
using UnityEngine;
using Scenes.Battle;

namespace Core.Battle.Command
{
  [Serializable()]
  public class BattleCommand
  {
    /// <summary>
    /// Subclasses pass these names as string literals, not through the constants, so a renamed
    /// value must be changed in both places.
    /// </summary>
    public const string MSG_TYPE_INIT = "init";
    public const string MSG_TYPE_READY = "ready";
    public const string MSG_TYPE_NEXT_UNITS = "next_units";
    public const string MSG_TYPE_SP_ABILITY = "sp_ability";
    public const string MSG_TYPE_SP = "sp";
    public const string MSG_TYPE_SELECTING_UNITS = "selecting_units";
    public const string MSG_TYPE_CHANGE_TARGET = "change_target";
    public const string MSG_TYPE_STAMP = "stamp";
    public const string MSG_TYPE_AUTO = "auto";
    public const string MSG_TYPE_FINISH_INIT_EFFECT = "finish_init_effect";
    public const string MSG_TYPE_FINISH_TURN_EFFECT = "finish_turn_effect";
    public const string MSG_TYPE_FINSIH_TURN_END_EFFECT = "finish_turn_end_effect";

    public string command;

    public BattleCommand(string command)
    {
      this.command = command;
    }

    /// <summary>
    /// JsonUtility writes the public fields of the object's actual type; for example
    /// ChangeTargetCommand(5) gives {"command":"change_target","target_id":5}.
    /// </summary>
    public string json { get { return JsonUtility.ToJson(this); } }

    public void Send()
    {
      BattleClient.SendCommand(this);
    }
  }
}
