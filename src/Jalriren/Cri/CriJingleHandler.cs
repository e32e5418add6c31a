/*
 * Plays jingles from the fixed cue sheet "jingle". Start, once the manager is initialized and a
 * source exists, sets the source to one-shot, non-looping playback and loads the sheet. Play
 * converts a jingle enum value to its integer cue ID, and OnDestroy stops any playback and unloads
 * the same sheet before the base cleanup runs.
 */
namespace Jalriren.Cri {
    using UnityEngine;

    public class CriJingleHandler : CriHandlerBase {
        public CriJingleHandler() {}
        
        void Start() {
            if (!CriJalrirenManager.IsInitialized) {
                Debug.LogError("CriBattleSeHandler.Start, CriJalrirenManager.IsInitialized == false");
                return;
            }
            CriAtomSource source = GetSource();
            if (source == null) {
                Debug.LogError("CriBattleSeHandler.Start, source == null");
                return;
            }
            source.cueSheet = "jingle";
            source.playOnStart = false;
            source.loop = false;
            LoadCueSheet(source.cueSheet);
        }
        
        public void Play(CriConsts.Jingle jingleId) {
            Play((int)jingleId);
        }
        
        protected override void OnDestroy() {
            CriAtomSource source = GetSource();
            if (source != null) {
                source.Stop();
            }
            CriJalrirenManager.Instance.UnloadCueSheet("jingle");
            base.OnDestroy();
        }
    }
}
