/*
 * Serializable ability data: icon type, name, level, description, target entries and a list of
 * action_graphics strings. Each TargetInfo pairs a target type with a target range.
 */
using System;
using System.Collections.Generic;

namespace Core.Battle
{
  [Serializable()]
  public class UnitAbility
  {
    public IconType icon_type;
    public string name;
    public int level;
    public string description;
    public List<TargetInfo> target_info;
    public List<string> action_graphics;
  }

  [Serializable()]
  public class TargetInfo
  {
    public TargetType target_type;
    public TargetRange target_range;
  }
}
