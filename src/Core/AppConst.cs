/*
 * Shared game constants: colors in packed-integer and hex-string form, platform and scene enums
 * with explicit numeric values, display labels for attribute and weapon types, and deck and
 * raid-point limits.
 */
using System.Collections.Generic;

namespace Core
{
    // World固定値
    public static class AppConst
    {
        #region Color
        // Color
        public const uint ColorWhite        = 0xffffffff;
        /// <summary>
        /// Each uint packs red, green, blue and alpha bytes in that order; 0x323232ff has the same
        /// RGB as the Black string below with full alpha, which the strings leave out.
        /// </summary>
        public const uint ColorBlack        = 0x323232ff;
        public const uint ColorGray         = 0x7C7C7Cff;
        public const uint ColorRed          = 0xF13333ff;
        public const uint ColorYellow       = 0xffff80ff;

        public const uint ColorRealBlack    = 0x000000ff;
        public const uint ColorSkyBlue      = 0x88BBFFff;
        public const uint ColorPink         = 0xFFBBCCff;

        public const string White           = "#FFFFFF";
        public const string Black           = "#323232";
        public const string Gray            = "#7C7C7C";
        public const string Red             = "#F13333";
        public const string RealBlack       = "#000000";
        public const string SkyBlue         = "#88BBFF";
        public const string Pink            = "#FFBBCC";

        public enum PlatformType
        {
            None        = 0,
            Browser     = 1,
            Android     = 2,
            iOS         = 3,
        }

        #endregion

        /// <summary>
        /// Values start at 1 and no member is 0, so default(SceneType) or an unset field matches no
        /// named scene.
        /// </summary>
        public enum SceneType : int
        {
            Gacha = 1,
            Deck = 2,
            Dungeon = 3,
            Garden = 4,
            Home = 5,
            SoloDungeon = 6,
            MultiDungeon = 7,
            Unit = 8,
            Weapon = 9,
            Friend = 10,
            Chat = 11,
        }

        public static readonly Dictionary<AttrType, string> AttrTypeLabel = new Dictionary<AttrType, string>()
        {
            { AttrType.None,string.Empty },
            { AttrType.Red,"赤" },
            { AttrType.Blue,"青" },
            { AttrType.Green,"緑" },
        };

        /// <summary>
        /// Magic and Heal share the same label, so a label cannot be mapped back to one weapon
        /// type; the indexer throws KeyNotFoundException for a type not listed.
        /// </summary>
        public static readonly Dictionary<WeaponType, string> WeaponTypeLabel = new Dictionary<WeaponType, string>()
        {
            { WeaponType.None,string.Empty},
            { WeaponType.Sword,"刀"},
            { WeaponType.Spear,"槍"},
            { WeaponType.Axe,"斧"},
            { WeaponType.Bow,"弓"},
            { WeaponType.Magic,"術具"},
            { WeaponType.Heal,"術具"},
        };


        #region Const Value
        // デッキ数
        public static readonly int DeckNum = 3;
        // デッキ当たり最大編成数
        public static readonly int DeckUnitNum = 8;
        
        // 最大護衛チケット数
        public static readonly int MaxRaidPoint = 5;
        #endregion
    }
}
