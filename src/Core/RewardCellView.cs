/*
 * Renders one reward cell. Init stores the reward, picks its icon and hides every optional layer,
 * so a reused cell starts bare. Callers then opt into extra layers with ShowBg, ShowFrame,
 * ShowRarities, ShowAttrIcon, ShowWeaponIcon and ShowNumber. Each of these branches on the content
 * type stored by Init, so Init must run first. Sprites come from inspector lists indexed by enum
 * values, and Activate tints the whole cell.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using System.Collections.Generic;
using Scenes.Unit;

namespace Core
{
  [RequireComponent(typeof(DescriptionTrigger))]
  public class RewardCellView : BaseScript
  {
    [SerializeField] Image bg;
    [SerializeField] Image unitBg;
    [SerializeField] Image icon;
    [SerializeField] Image unitIcon;
    [SerializeField] Image frame;
    [SerializeField] Shared.Number number;

    /// <summary>
    /// The rarity-indexed lists (itemBgs, weaponBgs, itemFrames, weaponFrames) need an entry at
    /// every (int)rarity_type that can arrive, and attrIcons and weaponIcons need one at every
    /// attribute and weapon value; a shorter list makes the lookup throw.
    /// </summary>
    [SerializeField] List<Sprite> itemBgs;
    [SerializeField] List<Sprite> weaponBgs;
    [SerializeField] List<Sprite> attrIcons;
    [SerializeField] List<Sprite> weaponIcons;
    [SerializeField] Sprite avatarBg;

    [SerializeField] Sprite gardenBg;
    [SerializeField] Sprite gardenFrame;
    [SerializeField] Sprite titleBg;
    [SerializeField] Sprite chargePointBg;

    [SerializeField] Sprite bronzeIconSprite;
    [SerializeField] Sprite silverIconSprite;
    [SerializeField] Sprite goldIconSprite;
    [SerializeField] Sprite chargePointIconSprite;

    [SerializeField] List<Sprite> itemFrames;
    [SerializeField] List<Sprite> weaponFrames;

    [SerializeField] Image attrIcon;
    [SerializeField] Image weaponIcon;

    [SerializeField] List<Image> rarities;

    /// <summary>
    /// Set only by Init; the Show* methods read it without a null check.
    /// </summary>
    private RewardVO vo;

    private UnitIconAssets unitIconAssets => GetComponent<UnitIconAssets>();

    private DescriptionTrigger _descriptionTrigger;
    /// <summary>
    /// Fetched on first access and cached; the RequireComponent attribute on the class ensures the
    /// component exists for GetComponent to find.
    /// </summary>
    public DescriptionTrigger descriptionTrigger
    {
      get
      {
        if (_descriptionTrigger == null)
        {
          _descriptionTrigger = GetComponent<DescriptionTrigger>();
        }
        return _descriptionTrigger;
      }
    }

    public void Init(RewardVO vo, Sprite icon)
    {
      this.vo = vo;

      SetIcon(vo.content_type, icon);

      bg.SetActive(false);
      unitBg.SetActive(false);
      frame.SetActive(false);
      number.SetActive(false);
      attrIcon.SetActive(false);
      weaponIcon.SetActive(false);
      foreach (var rarity in rarities)
      {
        rarity.SetActive(false);
      }
      // Units and avatars use the separate unitIcon image, which always holds the caller's sprite;
      // every other type uses the plain icon.
      if (vo.content_type == RewardType.Unit || vo.content_type == RewardType.Avatar)
      {
        unitIcon.SetActive(true);
      }
      else
      {
        this.icon.SetActive(true);
      }
    }

    /// <summary>
    /// For Bronze, Silver, Gold and ChargePoint the plain icon ignores the passed sprite and uses
    /// the fixed inspector sprite; other types use it unchanged. Both images end hidden, and Init
    /// chooses which one to show.
    /// </summary>
    private void SetIcon(RewardType rewardType, Sprite icon)
    {
      var newIcon = icon;
      if (rewardType == RewardType.Bronze)
      {
        newIcon = bronzeIconSprite;
      }
      else if (rewardType == RewardType.Silver)
      {
        newIcon = silverIconSprite;
      }
      else if (rewardType == RewardType.Gold)
      {
        newIcon = goldIconSprite;
      }
      else if (rewardType == RewardType.ChargePoint)
      {
        newIcon = chargePointIconSprite;
      }
      this.icon.sprite = newIcon;
      this.icon.SetActive(false);

      unitIcon.sprite = icon;
      unitIcon.SetActive(false);
    }

    public void Show()
    {
      SetActive(true);
    }

    public void Hide()
    {
      SetActive(false);
    }

    /// <summary>
    /// The count is written before the number is shown; showMulti only toggles the child image
    /// named "Multi", which must exist under the number object.
    /// </summary>
    public void ShowNumber(int num, bool showMulti = true)
    {
      number.SetNum(num);
      var multi = number.gameObject.FindDeep<Image>("Multi");
      if (showMulti)
        multi.SetActive(true);
      else
        multi.SetActive(false);
      number.SetActive(true);
    }

    /// <summary>
    /// Picks the background by content type; UnitPiece items, and any type not listed, return with
    /// bg still hidden from Init.
    /// </summary>
    public void ShowBg()
    {
      switch (vo.content_type)
      {
        case RewardType.Item:
          if (vo.item_type == ItemType.UnitPiece)
            return;

          bg.sprite = itemBgs[(int)vo.rarity_type];
          bg.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
          bg.SetActive(true);
          break;

        case RewardType.Weapon:
          bg.sprite = weaponBgs[(int)vo.rarity_type];
          bg.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
          bg.SetActive(true);
          break;

        // Unlike the other cases this one sets no scale, so the background keeps its current
        // scale, e.g. 1.2 if the cell last showed a Title.
        case RewardType.Unit:
          bg.sprite = itemBgs[(int)vo.rarity_type];
          bg.SetActive(true);
          break;

        case RewardType.Avatar:
          bg.sprite = avatarBg;
          bg.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
          bg.SetActive(true);
          break;

        case RewardType.GardenObject:
        case RewardType.GardenBackground:
        case RewardType.GardenWall:
        case RewardType.GardenFloor:
          bg.sprite = gardenBg;
          bg.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
          bg.SetActive(true);
          break;

        case RewardType.Title:
          bg.sprite = titleBg;
          // Titles get a background enlarged to 1.2 on x and y; the other cases set 1 so a reused
          // cell returns to normal size.
          bg.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1f);
          bg.SetActive(true);
          break;

        case RewardType.Bronze:
        case RewardType.Silver:
        case RewardType.Gold:
        case RewardType.ChargePoint:
          bg.sprite = chargePointBg;
          bg.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
          bg.SetActive(true);
          break;
      }
    }

    /// <summary>
    /// Uses the same branching as ShowBg, but the four currency types explicitly hide the frame,
    /// and UnitPiece items return without one.
    /// </summary>
    public void ShowFrame()
    {
      switch (vo.content_type)
      {
        case RewardType.Item:
          if (vo.item_type == ItemType.UnitPiece)
            return;

          frame.sprite = itemFrames[(int)vo.rarity_type];
          frame.SetActive(true);
          break;

        case RewardType.Weapon:
          frame.sprite = weaponFrames[(int)vo.rarity_type];
          frame.SetActive(true);
          break;

        case RewardType.Unit:
          frame.sprite = itemFrames[(int)vo.rarity_type];
          frame.SetActive(true);
          break;

        case RewardType.GardenObject:
        case RewardType.GardenBackground:
        case RewardType.GardenWall:
        case RewardType.GardenFloor:
          frame.sprite = gardenFrame;
          frame.SetActive(true);
          break;

        case RewardType.Avatar:
          // Avatars reuse the avatar background sprite as their frame.
          frame.sprite = avatarBg;
          frame.SetActive(true);
          break;

        case RewardType.Bronze:
        case RewardType.Silver:
        case RewardType.Gold:
        case RewardType.ChargePoint:
          frame.SetActive(false);
          break;
      }
    }

    /// <summary>
    /// Only items get rarity markers. Marker i is on when i is below (int)rarity_type, so rarity 3
    /// with five markers lights indices 0 to 2; a value at or above the count lights them all.
    /// </summary>
    public void ShowRarities()
    {
      switch (vo.content_type)
      {
        case RewardType.Item:
          for (int i = 0; i < rarities.Count; i++)
          {
            if ((int)vo.rarity_type > i)
            {
              rarities[i].SetActive(true);
            }
            else
            {
              rarities[i].SetActive(false);
            }
          }
          break;
      }
    }

    public void ShowAttrIcon()
    {
      switch (vo.content_type)
      {
        case RewardType.Unit:
          // The lookup runs only for units. A null slot leaves the icon hidden, as Init left it;
          // ShowWeaponIcon follows the same rule with weapon_type.
          var attrIconSprite = attrIcons[(int)vo.attribute_type];
          if (attrIconSprite != null)
          {
            attrIcon.sprite = attrIconSprite;
            attrIcon.SetActive(true);
          }
          break;
      }
    }

    public void ShowWeaponIcon()
    {
      switch (vo.content_type)
      {
        case RewardType.Unit:
          var weaponIconSprite = weaponIcons[(int)vo.weapon_type];
          if (weaponIconSprite != null)
          {
            weaponIcon.sprite = weaponIconSprite;
            weaponIcon.SetActive(true);
          }
          break;
      }
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive returns only active images, so layers hidden
    /// at call time keep their previous tint until the next call.
    /// </summary>
    public void Activate(bool active)
    {
      var images = GetComponentsInChildren<Image>();
      foreach (var image in images)
      {
        image.color = active ? 0xffffffff.ToColor() : 0x7c7c7cff.ToColor();
      }
    }
  }
}
