/*
 * Configures and shows the PaperPlaneTools rate prompt, with ReviewWindow as its on-screen alert.
 * The instance is found lazily under the App object. Initialize must run before ShowRateBox so the
 * library has its URL and conditions. A persisted RateData flag stops the prompt once the user
 * picks review or never. The counter helpers forward the custom event count that the conditions
 * are measured against.
 */
using Core;
using UnityEngine;

namespace Core
{
	public class RateBoxManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject _reviewAlertWindowPrefab;

		private ReviewWindow _reviewWindow;

		private static RateBoxManager _instance;

		/// <summary>
		/// Passed as MinCustomEventsCount; the production cooldown of 93600 seconds is 26 hours.
		/// </summary>
		private const int MIN_CUSTOM_EVENT_COUNT = 5;
		private const int COOL_DOWN_SECONDS_FOR_DEV = 300;
		private const int COOL_DOWN_SECONDS_FOR_PRODUCTION = 93600;

		public static RateBoxManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// FindDeep searches under App's object by name, so if no such object exists
					// Instance stays null and the search runs again on every access.
					var go = App.Instance.gameObject.FindDeep("RateBoxManager");
					if (go != null)
					{
						_instance = go.GetComponent<RateBoxManager>();
					}
				}
				return _instance;
			}
		}

		private string rateUrl
		{
			get
			{
				return "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
			}
		}

		public void Initialize()
		{
			if (Instance == null)
			{
				Debug.LogError("not found RateBoxManager");
				return;
			}
			var setting = new PaperPlaneTools.RateBoxSettings();
			setting.UseIOSReview = true;
			var text = new PaperPlaneTools.RateBoxTextSettings();
			text.RejectButtonTitle = string.Empty;
			var conditions = new PaperPlaneTools.RateBoxConditions();
			conditions.PostponeCooldownInSeconds = COOL_DOWN_SECONDS_FOR_PRODUCTION;
			conditions.MinCustomEventsCount = MIN_CUSTOM_EVENT_COUNT;
			PaperPlaneTools.RateBox.Instance.Init(rateUrl, conditions, text, setting);
		}

		public void ShowRateBox(bool force = false)
		{
			// Returns before touching the library once ReviewWindow has set the flag false after
			// review or never.
			if (SavableSingleton<RateData>.Instance.viewRateWindow == false)
			{
				return;
			}
			Debug.Log("RateBox: CustomEventCount = " + PaperPlaneTools.RateBox.Instance.Statistics.CustomEventCount);
			// The window is created once and reused as the alert adapter on later calls.
			if (_reviewWindow == null)
			{
				_reviewWindow = Instantiate(_reviewAlertWindowPrefab).GetComponent<ReviewWindow>();
			}
			// The adapter is set again on every call, so the library always shows this window and
			// not a platform dialog.
			PaperPlaneTools.RateBox.Instance.AlertAdapter = _reviewWindow;
			if (force)
			{
				PaperPlaneTools.RateBox.Instance.ForceShow();
			}
			else
			{
				PaperPlaneTools.RateBox.Instance.Show();
			}
		}

		public void IncrementCustomCounter(int value = 1)
		{
			PaperPlaneTools.RateBox.Instance.IncrementCustomCounter(value);
		}

		public void InitializeCustomCounter()
		{
			PaperPlaneTools.RateBox.Instance.Statistics.CustomEventCount = 0;
		}

		public void ClearStatistics()
		{
			PaperPlaneTools.RateBox.Instance.ClearStatistics();
			// This changes only the in-memory flag, which lets ShowRateBox proceed again.
			SavableSingleton<RateData>.Instance.viewRateWindow = true;
		}
	}
}
