/*
 * Serializable battle data for one ally unit: its stats, avatar, weapon and rarity types, and two
 * abilities, with asset paths built by UnitVO helpers. Empty returns one shared placeholder that
 * IsEmpty reports.
 */
using UnityEngine;
using System;
using Core.VO;

namespace Core.Battle
{
  [Serializable()]
  public class AllyUnit : Unit
  {
    public int code = 0;
    public int level = 0;
    public int power = 0;
    public AvatarVO avatar = null;
    public WeaponType weapon_type;
    public RarityType rarity_type;
    public UnitAbility ability = null;
    public UnitAbility sp_ability = null;

    private bool _isEmpty = false;

    /// <summary>
    /// The placeholder is created once and shared, so callers test IsEmpty rather than null, and
    /// changing its fields affects every caller.
    /// </summary>
    public static AllyUnit Empty()
    {
      if (_empty == null)
      {
        _empty = new AllyUnit();
        _empty._isEmpty = true;
      }
      return _empty;
    }

    /// <summary>
    /// The face and illustration paths use avatar.code, while the skill name path uses the unit
    /// code. On the Empty placeholder avatar is null, so these two throw.
    /// </summary>
    public string face_icon_path { get { return UnitVO.FaceIconPath(avatar.code); } }

    public string illustration_path { get { return UnitVO.IllustrationPath(avatar.code); } }

    public string sp_skill_name_path { get { return UnitVO.SpSkillNamePath(code); } }

    public bool IsEmpty()
    {
      return _isEmpty;
    }

    private static AllyUnit _empty;
  }
}
