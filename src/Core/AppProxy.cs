/*
 * Gives other code one component through which every server API proxy is reached. Each proxy is a
 * public field, and all except faye are created by field initializers. faye has no initializer
 * here.
 */
using UnityEngine;

namespace Core
{
  public class AppProxy : BaseScript
  {
    /// <summary>
    /// Visible in the Inspector, unlike the other proxies.
    /// </summary>
    public Proxies.FayeProxy faye;
    /// <summary>
    /// HideInInspector keeps these fields out of the Inspector. Because the initializers create
    /// them, each AppProxy gets its own set of proxy objects.
    /// </summary>
    [HideInInspector] public Proxies.AccessPointProxy accessPoint = new Proxies.AccessPointProxy();
    [HideInInspector] public Proxies.AchievementProxy achievement = new Proxies.AchievementProxy();
    [HideInInspector] public Proxies.DeckProxy deck = new Proxies.DeckProxy();
    [HideInInspector] public Proxies.DungeonEntryProxy dungeonEntry = new Proxies.DungeonEntryProxy();
    [HideInInspector] public Proxies.FriendProxy friend = new Proxies.FriendProxy();
    [HideInInspector] public Proxies.GameProxy game = new Proxies.GameProxy();
    [HideInInspector] public Proxies.GardenProxy garden = new Proxies.GardenProxy();
    [HideInInspector] public Proxies.HomeProxy home = new Proxies.HomeProxy();
    [HideInInspector] public Proxies.ItemProxy item = new Proxies.ItemProxy();
    [HideInInspector] public Proxies.MapProxy map = new Proxies.MapProxy();
    [HideInInspector] public Proxies.PlayerProxy player = new Proxies.PlayerProxy();
    [HideInInspector] public Proxies.PresentProxy present = new Proxies.PresentProxy();
    [HideInInspector] public Proxies.SoloBattleProxy soloBattle = new Proxies.SoloBattleProxy();
    [HideInInspector] public Proxies.UnitProxy unit = new Proxies.UnitProxy();
    [HideInInspector] public Proxies.WeaponProxy weapon = new Proxies.WeaponProxy();
    [HideInInspector] public Proxies.ShopProxy shop = new Proxies.ShopProxy();
    [HideInInspector] public Proxies.ProfileProxy profile = new Proxies.ProfileProxy();
    [HideInInspector] public Proxies.ChatProxy chat = new Proxies.ChatProxy();
    [HideInInspector] public Proxies.DungeonProxy dungeon = new Proxies.DungeonProxy();
    [HideInInspector] public Proxies.CatalogProxy catalog = new Proxies.CatalogProxy();
    [HideInInspector] public Proxies.StoryProxy story = new Proxies.StoryProxy();
    [HideInInspector] public Proxies.UserProxy user = new Proxies.UserProxy();
    [HideInInspector] public Proxies.BattleResultProxy battleResult = new Proxies.BattleResultProxy();
    /// <summary>
    /// These three fields keep the "Proxy" suffix in their names, unlike the rest, so callers must
    /// use those exact names.
    /// </summary>
    [HideInInspector] public Proxies.GachaProxy gachaProxy = new Proxies.GachaProxy();
    [HideInInspector] public Proxies.LoginBonusProxy loginBonusProxy = new Proxies.LoginBonusProxy();
    [HideInInspector] public Proxies.MasterProxy masterProxy = new Proxies.MasterProxy();
    [HideInInspector] public Proxies.EpisodeProxy episode = new Proxies.EpisodeProxy();
    [HideInInspector] public Proxies.IapProxy iap = new Proxies.IapProxy();
    [HideInInspector] public Proxies.DevelopmentProxy development = new Proxies.DevelopmentProxy();
  }
}
