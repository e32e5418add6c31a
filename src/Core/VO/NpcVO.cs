/*
 * An NPC's voice and illustration data: home voices, a battle-result voice, emotion type, cue
 * sheet and cue id. The illustration path appends code to the illustration folder, either per
 * instance or statically for a bare code.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class NpcVO
    {
        public const string ManLabel = "arimitsu";
        public const string WomanLabel = "satsuki";
        public const string KannaLabel = "kanna";

        public string code;
        public List<HomeVoiceVO> home_voices;
        public BattleResultVoiceVO result_voice;
        public Shared.IllustrationView.FaceType emotion_type;
        public string cuesheet;
        public int cue_id;

        public string illustration_path { get { return AssetBundles.Paths.illustration + code; } }

        public static string IllustrationPath(string code)
        {
            return AssetBundles.Paths.illustration + code;
        }
    }
}
