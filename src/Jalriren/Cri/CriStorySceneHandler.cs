/*
 * Plays story-scene voice cues described by SceneCriMasterVO entries on a non-looping source,
 * stopping any current cue first. A cue sheet is loaded only when an entry names a different sheet
 * from the last one, and that last sheet is unloaded first, so consecutive lines from one sheet
 * reuse it. Unload and OnDestroy release whichever sheet remains.
 */
using Core.VO;
using UnityEngine;

namespace Jalriren.Cri {

	public class CriStorySceneHandler : CriHandlerBase {
		public SceneCriMasterVO CriVO { get; private set; }

		private string _lastCueSheet = null;

		public CriStorySceneHandler() {}

		protected override void Awake() {
			base.Awake();
			CriAtomSource source = GetSource();
			source.playOnStart = false;
			source.loop = false;
		}

		public void PlayVoice(SceneCriMasterVO vo) {
			if (IsPlaying) {
				Stop();
			}

			Debug.Log(string.Format("Play Voice: {0} {1}", vo.cuesheet, vo.cue_id));

			if (_lastCueSheet != vo.cuesheet) {
				UnloadLastCueSheet();
				_lastCueSheet = vo.cuesheet;
				LoadCueSheet(vo.cuesheet);
			}

			PlayAsync(vo.cue_id);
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
	}
}
