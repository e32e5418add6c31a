/*
 * Plays a voice cue by sheet name and cue ID, and keeps the last loaded sheet until a different
 * one is requested. It can also call back once playback appears to have ended.
 */
using System.Collections;
using UnityEngine;

namespace Jalriren.Cri {

    public class CriVoiceHandler : CriHandlerBase {
        string _lastCueSheet = null;
        Coroutine _waitRoutine = null;

        public CriVoiceHandler() { }

        protected override void Awake() {
            base.Awake();
            var source = GetSource();
            source.playOnStart = false;
            source.loop = false;
        }

        public void PlayVoice(string cuesheet, int cue_id, System.Action onFinish = null) {
            if (IsPlaying) {
                Stop();
            }

            Debug.Log(string.Format("Play Voice: {0} {1}", cuesheet, cue_id));

            if (_lastCueSheet != cuesheet) {
                UnloadLastCueSheet();
                _lastCueSheet = cuesheet;
                LoadCueSheet(cuesheet);
            }

            // Only one finish watcher runs at a time; a new request cancels the old one, so the
            // old callback is dropped.
            if (_waitRoutine != null) {
                StopCoroutine(_waitRoutine);
                _waitRoutine = null;
            }

            PlayAsync(cue_id);

            if (onFinish != null) {
                _waitRoutine = StartCoroutine(WaitForFinish(onFinish));
            }
        }

        public void UnloadLastCueSheet() {
            if (!string.IsNullOrEmpty(_lastCueSheet)) {
                CriJalrirenManager.Instance.UnloadCueSheet(_lastCueSheet);
                _lastCueSheet = null;
            }
        }

        public override void Unload() {
            UnloadLastCueSheet();
            base.Unload();
        }

        protected override void OnDestroy() {
            UnloadLastCueSheet();
            base.OnDestroy();
        }

        /// <summary>
        /// Detects the end by polling the source's playback time every 0.1 seconds and stops once
        /// two reads in a row give the same non-zero time. A cue that has not started yet (time 0)
        /// keeps it waiting. For example, reads of 0, 400, 800 and 800 end the loop, and the
        /// callback then fires 0.2 seconds later.
        /// </summary>
        IEnumerator WaitForFinish(System.Action onFinish) {
            var time = 0.0f;
            while (true) {
                var source = GetSource();
                var currentTime = source.time;
                if (time == currentTime && currentTime != 0) {
                    break;
                } else {
                    time = currentTime;
                }
                yield return new WaitForSeconds(0.1f);
            }
            
            yield return new WaitForSeconds(0.2f);
            onFinish();
        }
    }
}
