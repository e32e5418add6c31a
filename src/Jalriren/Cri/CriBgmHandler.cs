/*
 * Plays looping background music for each scene and for the title screen, fading every change in
 * and out. PlaySceneBgm and PlayTitle look up a cue sheet through the manager's BGM config and
 * pass it to CueSheetPlay. CueSheetPlay records the previously assigned sheet in _lastCueSheet
 * before loading the new one. UnloadLastCueSheet later releases that previous sheet, unless it is
 * still the sheet assigned to the source.
 */
namespace Jalriren.Cri {
    using System.IO;
    using System.Linq;
    using UnityEngine;

    public class CriBgmHandler : CriHandlerBase {
        /// <summary>
        /// Scene names for which PlaySceneBgm leaves the current music untouched; each is matched
        /// by exact, case-sensitive string equality.
        /// </summary>
        static readonly string[] ignoreScenes = new string[] {
            "Start",
            "Battle",
            "Title"
        };  
        
        /// <summary>
        /// Sheet that was assigned to the source before the latest switch, kept so it can be
        /// unloaded once the new sheet has taken over.
        /// </summary>
        string _lastCueSheet;
        
        public CriBgmHandler() {}
        
        protected override void Awake() {
            base.Awake();
            CriAtomSource source = GetSource();
            source.player.AttachFader();
            // Fade times are in milliseconds, so each start and each stop fades over one second.
            source.player.SetFadeInTime(1000);
            source.player.SetFadeOutTime(1000);
            
            source.playOnStart = false;
            source.loop = true;
        }
        
        public void PlaySceneBgm(string sceneName) {
            // 指定シーンのみBGM再生を無視
            if (ignoreScenes.Any(s => s == sceneName)) return;

            BgmConfig config = CriJalrirenManager.Instance.FindBgmConfig(sceneName);
            // A scene with no BGM config stops whatever is playing instead of carrying it over.
            if (null == config) {
                Stop();
                return;
            }
            
            Debug.Log($"[CriBgmHandler] PlaySceneBgm sceneName:{sceneName} cueSheet:{config.cuesheet}");
            CueSheetPlay(config.cuesheet, true);
        }
        
        public void PlayTitle() {
            Stop();
            UnloadLastCueSheet();
            
            string titleName = "title01";
            // タイトル画面用、DLしたアセットに含まれる場合はそれを使う
            string titleAwb = Application.streamingAssetsPath + "/cridata/title01.acb";
            if (File.Exists(titleAwb)) {
                // シート名は title01 で固定
                CriAtomSource source = GetSource();
                if (source == null) {
                    return;
                }
                // シート名は title01 で固定
                CriAtom.AddCueSheet(titleName, titleAwb, string.Empty, null);
                source.cueSheet = titleName;
                _lastCueSheet = source.cueSheet;
                _ready = true;
                source.Play(0);
            } else {
                // 通常のBGMを使う
                BgmConfig config = CriJalrirenManager.Instance.FindBgmConfig("Title");
                if (null == config) {
                    Stop();
                    return;
                }
                CueSheetPlay(config.cuesheet, true);
            }
        }
        
        public void CueSheetPlay(string cueSheet, bool autoPlay = true) {
            if (string.IsNullOrEmpty(cueSheet)) {
                return;
            }
            
            CriAtomSource source = GetSource();
            if (source == null) {
                return;
            }
            
            // 再生中かつ再生対象のアセットが同じであれば、何もしない
            if (IsPlaying && source.cueSheet == cueSheet) {
                return;
            }
            
            _lastCueSheet = source.cueSheet;
            LoadCueSheet(cueSheet);
            if (autoPlay) {
                PlayAsync(0);
            }
        }

        public override void Unload() {
            UnloadLastCueSheet();
            base.Unload();
        }
        
        public void UnloadLastCueSheet() {
            // When the recorded sheet is the one still in use, only the record is cleared, so the
            // active sheet is not unloaded.
            if (_lastCueSheet == GetSource().cueSheet) {
                _lastCueSheet = null;
                return;
            }
            if (!string.IsNullOrEmpty(_lastCueSheet)) {
                CriJalrirenManager.Instance.UnloadCueSheet(_lastCueSheet);
                _lastCueSheet = null;
            }
        }
        
        public void OnApplicationPause(bool pauseStatus) {
            CriAtomSource source = GetSource();
            if (source != null) {
                source.Pause(pauseStatus);
            }
        }
    }
}
