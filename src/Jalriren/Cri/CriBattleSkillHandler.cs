/*
 * Loads the battle-skill cue sheet "se_battleskill" in Start for a one-shot, non-looping source,
 * provided the manager is initialized and a source exists. On destroy it stops playback and
 * unloads that sheet before the base cleanup. No play method is declared here, so cues are played
 * through the inherited base members.
 */
namespace Jalriren.Cri {
    using UnityEngine;

    public class CriBattleSkillHandler : CriHandlerBase {
        public CriBattleSkillHandler() {}
        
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
            source.cueSheet = "se_battleskill";
            source.playOnStart = false;
            source.loop = false;
            LoadCueSheet(source.cueSheet);
        }
        
        protected override void OnDestroy() {
            CriAtomSource source = GetSource();
            if (source != null) {
                source.Stop();
            }
            CriJalrirenManager.Instance.UnloadCueSheet("se_battleskill");
            base.OnDestroy();
        }
    }
}
