using Jalriren.Cri;

namespace Constant
{
    /// <summary>
    /// Names for the cues of Jalriren.Cri.CriConsts, as some scenes use them.
    /// </summary>
    public static class SoundAssets
    {
        /// <summary>
        /// Cue ids in se_system.
        /// </summary>
        public static class SE
        {
            public const int PartsSelect = (int)CriConsts.SeSystem.Select;
            public const int PartsUnselect = (int)CriConsts.SeSystem.Cancel;
        }

        public static class Jingle
        {
            public const CriConsts.Jingle LevelUp = CriConsts.Jingle.WeaponLevelup;
        }
    }
}
