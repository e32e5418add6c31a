/*
 * Drives playback of an episode. Play asks vo.CurrentLines for the batch at currentIndex and
 * starts one coroutine per line, so the lines of a batch play in parallel. When all of them have
 * finished, FinishLine moves currentIndex by the batch size and then either plays the next batch
 * at once or shows the next button. Each line is routed by its kind to the expression, heading,
 * background or cover view, and expression lines also add their text to the log. An empty batch
 * ends the episode through onFinish, and Init must run before Play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Episode {
	
	public class EpisodeView : BaseScript {
		[SerializeField] public EpisodeBgStageView bgStage;
		[SerializeField] public EpisodeCharaStageView charaStage;
		[SerializeField] public new EpisodeSerifStageView serifStage;
		[SerializeField] public new EpisodeCoverView cover;
		[SerializeField] private EpisodeHeadingView heading;

		[SerializeField] private Button nextBtn;
		[SerializeField] private Button logBtn;
		[SerializeField] private EpisodeLogView logView;

		public EpisodeAssets               EpisodeAssets         { get { return GetComponent<EpisodeAssets> (); } }
		EpisodeExpressionView              expression            { get { return GetComponent<EpisodeExpressionView> (); } }

		[HideInInspector] public EpisodeVO             vo;
		[HideInInspector] public SceneAssets           assets;
		[HideInInspector] public List<EpisodeLineVO> lines;

		/// <summary>
		/// Grid positions in canvas units: XIndex picks from the X tables and YIndex from the Y
		/// tables. The serif tables mirror the bubble for the two right columns. For example,
		/// column 3 puts the character at x 900 and the bubble at x 900 with scale -1.
		/// </summary>
		public static readonly List<float> CharaXs = new List<float>{ -900, -460, 460, 900 };
		public static readonly List<float> CharaYs = new List<float>{ -140, 0, 140 };

		public static readonly List<float> SerifXs = new List<float>{ -900, 0, 0, 900 };
		public static readonly List<float> SerifXScale = new List<float>{ 1, 1, -1, -1 };
		public static readonly List<float> SerifYs = new List<float>{ 50, 0, 50 };

		private Action onFinish;

		/// <summary>
		/// Index of the first line not yet played; cos holds the coroutines of the batch in
		/// progress.
		/// </summary>
		private int currentIndex;
		private List<Coroutine> cos;

		public void Init(EpisodeVO vo, SceneAssets assets, Action onFinish) {
			this.vo          = vo;
			this.assets      = assets;

			this.onFinish    = onFinish;

			bgStage.Init (this);
			charaStage.Init (this);
			serifStage.Init (this);
			cover.Init();

			EpisodeAssets.Init();

			expression.Init();

			nextBtn.SetListener (this.OnClickNext);
			logBtn.SetListener (this.OnClickLog);
			logView.Init ();
		}

		public override void Dispose() {
			this.bgStage.Dispose();
			this.expression.Dispose();

			base.Dispose();
		}

		public void Play() {
			lines          = vo.CurrentLines(currentIndex);

			if (lines.Count == 0) {
				FinishEpisode();
				return;
			}

			nextBtn.SetActive(false);

			StartCoroutine(PlayInternal());
		}

		private IEnumerator PlayInternal() {
			cos = new List<Coroutine>();
			foreach (EpisodeLineVO vo in lines) {
				cos.Add(StartCoroutine(PlayLine(vo)));
			}
			yield return WaitParallelCoroutines();

		}

		private IEnumerator WaitParallelCoroutines() {
			int finished = 0;
			foreach (Coroutine co in cos) {
				// Each line coroutine gets a waiter that raises finished when that line ends, and
				// the wait below resumes once every line has reported.
				StartCoroutine(WaitPlayLineCoroutine(co, () => {
					++ finished;
				}));
			}

			yield return new WaitWhile (() => finished < cos.Count);

			FinishLine();
		}

		private IEnumerator WaitPlayLineCoroutine(Coroutine co, Action onFinish) {
			yield return co;
			onFinish();
		}

		private IEnumerator PlayLine(EpisodeLineVO vo) {
			if (vo.IsExpressionLine) yield return PlayExpression (vo);
			if (vo.IsHeadingLine   ) yield return PlayHeading    (vo);
			if (vo.IsBgLine        ) yield return PlayBg         (vo);
			if (vo.IsCoverLine     ) yield return PlayCover      (vo);
		}

		private IEnumerator PlayExpression(EpisodeLineVO vo) {
			// The log button appears with the first expression line.
			if (!logBtn.IsActive ()) logBtn.SetActive (true);

			string text = EpisodeUtil.ExtractText(vo.content);
			if (text != string.Empty) {
				logView.Add(text, string.Empty);
			}

			yield return expression.Play (vo);
		}

		private IEnumerator PlayBg(EpisodeLineVO vo) {
			yield return bgStage.Play (vo);
		}

		private IEnumerator PlayHeading(EpisodeLineVO vo) {
			yield return heading.Show(vo);
		}

		private IEnumerator PlayCover(EpisodeLineVO vo) {
			yield return cover.Play (vo);
		}

		private void FinishLine() {
			// currentIndex moves past every line of the batch, for example from 4 to 6 after two
			// parallel lines.
			currentIndex += cos.Count;

			// A batch of more than one line always moves on without waiting for the next button. A
			// single line moves on by itself unless it is an expression line.
			bool isParallel = cos.Count > 1;

			foreach (Coroutine co in cos) {
				if (co != null) StopCoroutine(co);
			}

			if (isParallel) {
				Play ();
				return;
			}

			// 行が自動送りの場合、すべて自動で送る
			if (IsAutoLine(lines.Last())) {
				Play();
			} else {
				nextBtn.SetActive(true);
			}

		}
		
		/// <summary>
		/// Only expression lines wait for a tap; heading, background and cover lines advance on
		/// their own.
		/// </summary>
		bool IsAutoLine(EpisodeLineVO vo) {
			if (vo.IsExpressionLine) return false;
			return true;
		}

		private void OnClickNext() {
			Play ();
		}

		private void OnClickLog() {
			logView.Show ();
		}

		// MARK : CLOSE
		public void FinishEpisode() {
			logView.Hide ();
			onFinish();
		}

	}
}
