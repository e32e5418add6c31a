/// <summary>
/// Constant names for the Unity scenes. BaseScene.GetBaseScene expects each scene to hold a root
/// GameObject with exactly the same name.
/// </summary>
public class SceneName
{
	public const string Start = "Start";
	public const string Title = "Title";
	public const string Tutorial = "Tutorial";
	public const string Home = "Home";
	public const string Unit = "Unit";
	public const string Weapon = "Weapon";
	public const string WeaponCombine = "WeaponCombine";
	public const string WeaponEnhance = "WeaponEnhance";
	public const string Deck = "Deck";
	public const string Profile = "Profile";
	public const string Catalog = "Catalog";
	public const string WeaponCatalog = "WeaponCatalog";
	public const string Story = "Story";
	public const string Episode = "Episode";
	public const string Friend = "Friend";
	public const string Chat = "Chat";
	public const string Shop = "Shop";
	public const string Dungeon = "Dungeon";
	public const string DungeonEntry = "DungeonEntry";
	public const string Battle = "Battle";
	public const string Garden = "Garden";
	public const string DevLogin = "DevLogin";
	public const string BattleResult = "BattleResult";
	public const string Gacha = "Gacha";
	public const string AssetBundleTest = "AssetBundleTest";
	public const string SoundTest = "SoundTest";
	public const string Item = "Item";
	public const string Download = "Download";

	/// <summary>
	/// Lists the same 28 constants in declaration order. A constant added above but not here is
	/// left out of any loop over names.
	/// </summary>
	public static readonly string[] names = {
		Start,
		Title,
		Tutorial,
		Home,
		Unit,
		Weapon,
		WeaponCombine,
		WeaponEnhance,
		Deck,
		Profile,
		Catalog,
		WeaponCatalog,
		Story,
		Episode,
		Friend,
		Chat,
		Shop,
		Dungeon,
		DungeonEntry,
		Battle,
		Garden,
		DevLogin,
		BattleResult,
		Gacha,
		AssetBundleTest,
		SoundTest,
		Item,
		Download,
	};
}
