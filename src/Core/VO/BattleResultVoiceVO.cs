/*
 * Holds one NPC battle-result voice line and its face; npc_voice_path prefixes voice_code, so "01"
 * gives "vo_battle_01".
 */
namespace Core.VO
{
    [System.Serializable]
    public class BattleResultVoiceVO
    {
        public int code;
        public int npc_code;
        public string voice_code;
        public int cue_id;
        public Shared.IllustrationView.FaceType face_code;

        public string npc_voice_path { get { return string.Format("vo_battle_{0}", voice_code); } }
    }
}
