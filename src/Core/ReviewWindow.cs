/*
 * Acts as the rate library's alert: Show keeps the alert and opens the window, and the three
 * buttons close it. Later goes through Dismiss, which closes the window, resets the custom event
 * counter and runs the dismiss callback. Review and never instead save a flag that stops future
 * prompts, run the alert's positive or negative handler and close. Two character animations loop
 * for as long as the window exists, each replaying a one-shot motion and then falling back to an
 * idle motion.
 */
using PaperPlaneTools;
using Shared.Modal;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
	public class ReviewWindow : BaseWindow, IAlertPlatformAdapter
	{
		[SerializeField]
		private Button _reviewButton;

		[SerializeField]
		private Button _laterButton;

		[SerializeField]
		private Button _neverButton;

		[SerializeField]
		private Script_SpriteStudio_Root kirin;

		[SerializeField]
		private Script_SpriteStudio_Root inugami;

		[SerializeField]
		private Camera charaCamera;

		private System.Action _onDismiss;
		private Alert _alert;
		private bool kirinFlg;
		private bool inugamiFlg;

		protected override void Start()
		{
			base.Start();
			FitCameraSize();
			_reviewButton.SetListener(OnClickReview);
			_laterButton.SetListener(OnClickLater);
			_neverButton.SetListener(OnClickNever);
			StartCoroutine(AnimKirin());
			StartCoroutine(AnimInugami());
		}

		// このWindowのControllerはその性質上LobbyWindowのスケール内に配置させる事ができず
		// App配下に配置されている
		// その為Cameraにスケーリングを適用するする必要があるためScaleCamera.csを参考
		// 実装
		private void FitCameraSize()
		{
			var canvas = App.Instance.transform.Find("ForegroundCanvas").GetComponent<Canvas>();
			var size = canvas.GetComponent<RectTransform>().sizeDelta;
			// orthographicSize is half the view height in world units, so a canvas 1080 units tall
			// gives 540 and the camera spans exactly the canvas height.
			var height = size.y / 2f; //キャンバスの大きさに応じて（拡縮して）カメラを調整する
			charaCamera.orthographicSize = height;
		}

		private IEnumerator AnimKirin()
		{
			while (true)
			{
				kirinFlg = false;
				Play(kirin, UnitMotion.relax_l_02, 1);
				// Assigned after Play because Play resets FunctionPlayEnd; the nested Play call
				// inside then replaces this callback with its own stop handler.
				kirin.FunctionPlayEnd = (r, o) =>
				{
					// relax終了から再生する呼び出しが再生終了のコールバックを呼び出しているのを防ぐため別処理で再生を行う
					Play(r, UnitMotion.wait_l, 0);
					kirinFlg = true;
					return true;
				};
				yield return new WaitWhile(() => { var flgCheck = true; return kirinFlg == flgCheck; });
				// A pause of 2 to 5 seconds, drawn again on each loop, comes before the motion
				// restarts.
				yield return new WaitForSeconds(Random.Range(2f, 5f));
			}
		}

		private IEnumerator AnimInugami()
		{
			while (true)
			{
				inugamiFlg = false;
				Play(inugami, UnitMotion.wave_l_03, 1);
				inugami.FunctionPlayEnd = (r, o) =>
				{
					// wave終了から再生する呼び出しが再生終了のコールバックを呼び出しているのを防ぐため別処理で再生を行う
					Play(r, UnitMotion.wait_l, 0);
					inugamiFlg = true;
					return true;
				};
				yield return new WaitWhile(() => { var flgCheck = true; return inugamiFlg == flgCheck; });
				yield return new WaitForSeconds(Random.Range(2f, 5f));
			}
		}

		private bool Play(Script_SpriteStudio_Root root, UnitMotion motion, int playTimes = 0)
		{
			var id = root.IndexGetAnimation(motion.name);
			if (id == -1)
			{
				Debug.LogError("AnimationPlay, result = false, motion:" + motion);
			}
			// playTimes 0 and 1 both play once; they differ only in the end callback set below.
			var result = root.AnimationPlay(id, playTimes == 0 ? 1 : playTimes);
			// 一度だけ再生の場合メモリリークの恐れがあるので再生終了時に停止処理を行う
			if (playTimes == 0)
			{
				root.FunctionPlayEnd = (r, o) => r.AnimationPlay(-1, 1);
			}
			else
			{
				root.FunctionPlayEnd = null;
			}
			return result;
		}

		void IAlertPlatformAdapter.SetOnDismiss(System.Action action)
		{
			_onDismiss = action;
		}

		void IAlertPlatformAdapter.Show(Alert alert)
		{
			_alert = alert;
			Open();
		}

		void IAlertPlatformAdapter.Dismiss()
		{
			Close();
			RateBoxManager.Instance.InitializeCustomCounter();
			if (_onDismiss != null)
			{
				_onDismiss();
			}
		}

		void IAlertPlatformAdapter.HandleEvent(string name, string value)
		{
			Debug.Log("ReviewWindow.HandleEvent, name:" + name + " value:" + value);
		}

		public void OnClickLater()
		{
			(this as IAlertPlatformAdapter).Dismiss();
		}

		public void OnClickReview()
		{
			SavableSingleton<RateData>.Instance.viewRateWindow = false;
			SavableSingleton<RateData>.Instance.Save();
			// This path does not go through Dismiss, so the counter reset and the dismiss callback
			// do not run.
			_alert.PositiveButton.Handler.Invoke();
			Close();
		}

		public void OnClickNever()
		{
			SavableSingleton<RateData>.Instance.viewRateWindow = false;
			SavableSingleton<RateData>.Instance.Save();
			_alert.NegativeButton.Handler.Invoke();
			Close();
		}
	}
}
