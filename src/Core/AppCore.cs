/*
 * Holds shared app state: the player record, experience and item master tables, saved list filter
 * settings for several screens, and cached compose and evolve results. Also defines
 * GoToTitleException, which AppLoader passes to error callbacks for invalid token and invalid
 * player statuses.
 */
using System.Collections.Generic;
using Scenes.Unit;
using Scenes.Weapon;
using Scenes.Item;
using Core.VO;

namespace Core
{
  public class AppCore : BaseScript
  {

    public PlayerVO player;
    public List<UnitExpMasterVO> unitExpMasterVOs;
    public UnitListConditionInfo deckEditUnitListConditionInfo;
    public WeaponListConditionInfo deckEditWeaponListConditionInfo;
    public UnitListConditionInfo unitComposeUnitListConditionInfo;
    public ItemListConditionInfo itemListConditionInfo;
    public ItemListConditionInfo unitComposeItemListConditionInfo;
    public UnitListConditionInfo unitEvolveUnitListConditionInfo;
    /// <summary>
    /// Results are nested two levels deep, each level keyed by an int.
    /// </summary>
    public Dictionary<int, Dictionary<int, UnitShowComposeResVO>> unitShowComposeResVOs;
    public Dictionary<int, Dictionary<int, UnitShowEvolveResVO>> unitShowEvolveResVOs;
    public List<WeaponExpMasterVO> weaponExpMasterVOs;
    public WeaponListConditionInfo weaponCombineSourceListConditionInfo;
    public WeaponListConditionInfo weaponCombineMaterialListConditionInfo;
    public List<ItemMasterVO> itemMasters;
    public bool ignore_charge_point_receive_notice = false;
  }

  /// <summary>
  /// Lets callers tell a server status that rejects the token or player apart from ordinary errors,
  /// which arrive as plain Exception.
  /// </summary>
  public class GoToTitleException : System.Exception
  {

    public GoToTitleException() { }

    public GoToTitleException(string message) : base(message) { }

    public GoToTitleException(string message, System.Exception inner) : base(message, inner) { }
  }
}
