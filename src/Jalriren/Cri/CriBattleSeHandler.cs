/*
 * Plays battle-system sound effects from the fixed cue sheet "se_battlesystem". Start checks that
 * the manager is initialized and a source exists, sets the source to one-shot, non-looping
 * playback and loads the sheet. Play converts an enum cue ID to its integer value, and OnDestroy
 * stops the source and unloads the same sheet before the base cleanup runs.
 */
namespace Jalriren.Cri {
    using UnityEngine;

    public class CriBattleSeHandler : CriHandlerBase {
        public CriBattleSeHandler() {}
        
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
            source.cueSheet = "se_battlesystem";
            source.playOnStart = false;
            source.loop = false;
            LoadCueSheet(source.cueSheet);
        }

        public void Play(CriConsts.SeBattleSystem cueId) {
            Play((int)cueId);
        }
        
        protected override void OnDestroy() {
            CriAtomSource source = GetSource();
            if (source != null) {
                source.Stop();
            }
            CriJalrirenManager.Instance.UnloadCueSheet("se_battlesystem");
            base.OnDestroy();
        }
    }
}
