/*
 * An NPC voice line with its face, a play-hour window, the code of the next line and a first-play
 * flag; npc_voice_path prefixes voice_code with "vo_ev_".
 */
namespace Core.VO
{
    [System.Serializable]
    public class HomeVoiceVO
    {
        public int code;
        public int npc_code;
        public string voice_code;
        public int next_code;
        public Shared.IllustrationView.FaceType face_code;
        public int start_hour_to_play;
        public int end_hour_to_play;
        public bool is_first_play;

        public string npc_voice_path { get { return string.Format("vo_ev_{0}", voice_code); } }
    }
}
