/*
 * Lookup table of battle sprites and number colours held in serialized lists. Rarity and icon-type
 * enums index the lists directly by their integer value, while attribute and weapon lookups go
 * through a switch. The BuffIconAsset on the same object is exposed as buff once Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Core;

namespace Scenes.Battle
{
  /// <summary>
  /// RequireComponent ensures that GetComponent in Start finds a BuffIconAsset; before Start runs,
  /// buff is null.
  /// </summary>
  [RequireComponent(typeof(BuffIconAsset))]
  public class IconAssets : BaseScript
  {
    [SerializeField]
    private List<Sprite> frames;
    [SerializeField]
    private List<Sprite> bgs;
    [SerializeField]
    private List<Sprite> spBgs;
    // コス、赤、青、緑
    [SerializeField]
    private List<Sprite> attrIcons;
    // 剣、槍、弓、杖
    [SerializeField]
    private List<Sprite> redWeaponAttrIcons;
    [SerializeField]
    private List<Sprite> blueWeaponAttrIcons;
    [SerializeField]
    private List<Sprite> greenWeaponAttrIcons;

    private readonly uint[] number_colors = new uint[]
  {
      0xFFFFFFFF,
      0xFF4C4CFF,
      0xA0F53CFF,
      0xFFEC4CFF,
      0x7D9CFFFF,
  };

    public BuffIconAsset buff { get; private set; }

    protected override void Start()
    {
      buff = GetComponent<BuffIconAsset>();
    }

    /// <summary>
    /// The enum value is the list index, so frames must hold an entry for every RarityType value
    /// passed in, or the indexer throws; the same holds for bgs and spBgs.
    /// </summary>
    public Sprite GetFrame(RarityType rarityType)
    {
      return frames[(int)rarityType];
    }

    public Sprite GetBg(RarityType rarityType)
    {
      return bgs[(int)rarityType];
    }

    public Sprite GetSpBg(RarityType rarityType)
    {
      return spBgs[(int)rarityType];
    }

    /// <summary>
    /// The IconType value is the array index; the array has five entries, so only values 0 to 4 are
    /// valid.
    /// </summary>
    public uint GetNumberColor(IconType icon_type)
    {
      return number_colors[(int)icon_type];
    }

    /// <summary>
    /// Any attribute other than Red, Blue or Green falls back to entry 0.
    /// </summary>
    public Sprite GetAttrIcon(AttrType attrType)
    {
      switch (attrType)
      {
        case AttrType.Red:
          return attrIcons[1];
        case AttrType.Blue:
          return attrIcons[2];
        case AttrType.Green:
          return attrIcons[3];
        default:
          return attrIcons[0];
      }
    }

    /// <summary>
    /// Attributes other than Red, Green or Blue use the red list. Each weapon list must therefore
    /// be indexable by every WeaponType value that is used.
    /// </summary>
    public Sprite GetWeaponAttrIcon(AttrType attrType, WeaponType weaponType)
    {
      switch (attrType)
      {
        case AttrType.Red:
          return redWeaponAttrIcons[(int)weaponType];
        case AttrType.Green:
          return greenWeaponAttrIcons[(int)weaponType];
        case AttrType.Blue:
          return blueWeaponAttrIcons[(int)weaponType];
        default:
          return redWeaponAttrIcons[(int)weaponType];
      }
    }
  }
}
