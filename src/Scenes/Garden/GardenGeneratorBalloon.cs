/*
 * Countdown balloon shown over a generator garden object. Init and UpdateGardenObjectVO copy the
 * remaining seconds and the ready flag from the VO. Show, for Generatable objects only, displays
 * either the timer plate or the ready plate. While the product count is below its maximum, Show
 * also runs a coroutine that counts down once per second and refreshes the display. At zero the
 * object becomes ready, and the countdown restarts from the production interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Garden
{
	/// <summary>
	/// 風船ゲージ
	/// </summary>
	public class GardenGeneratorBalloon : MonoBehaviour
	{
		/// <summary>
		/// 孵化仕掛けた時の時間表示
		/// </summary>
		[SerializeField]
		private GameObject timerPlate = null;
		/// <summary>
		/// 孵化仕掛けた時の時間
		/// </summary>
		[SerializeField]
		private TextMesh timerText = null;
		/// <summary>
		/// 孵化終わったら
		/// </summary>
		[SerializeField]
		private GameObject canGetPlate = null;

		private GardenObjectVO vo;
		private Coroutine co;
		private int currentRemainSec;
		/// <summary>
		/// True once the ready plate's "Start" animation has played, so it plays once per ready
		/// period; it is cleared when the timer plate returns or on Hide.
		/// </summary>
		private bool isPlaying;

		[HideInInspector]
		public bool canGetProducts;

		private void Awake()
		{
			vo = null;
			co = null;
			currentRemainSec = 0;
			isPlaying = false;
			canGetProducts = false;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="vo"></param>
		public void Init(GardenObjectVO vo)
		{
			this.vo = vo;
			currentRemainSec = vo.remain_sec;
			canGetProducts = vo.can_get_products;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// シーン遷移したら残り時間か更新するかもしれないからちゅういしてね
		/// </summary>
		/// <param name="vo"></param>
		public void UpdateGardenObjectVO(GardenObjectVO vo)
		{
			this.vo = vo;
			currentRemainSec = vo.remain_sec;
			canGetProducts = vo.can_get_products;
		}

		/// <summary>
		/// 表示
		/// </summary>
		public void Show()
		{
			if (vo.garden_object_type != GardenObjectType.Generatable)
				return;

			gameObject.SetActive(true);
			ShowTimer();
			if (!vo.isMaxProductNum)
			{
				// Stops any earlier countdown so only one coroutine decrements currentRemainSec.
				if (co != null)
				{
					StopCoroutine(co);
					co = null;
				}
				co = StartCoroutine(UpdateTimer());
			}
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive(false);
			isPlaying = false;
		}

		/// <summary>
		/// 1秒経ったら-1していくよ
		/// </summary>
		/// <returns></returns>
		private IEnumerator UpdateTimer()
		{
			// realtimeSinceStartup ignores Time.timeScale. A tick happens on the first frame at
			// least one second after the last tick, and the clock is measured again from that
			// frame.
			var startTime = Time.realtimeSinceStartup;

			// vo is read on every frame, so a maxed VO passed in through UpdateGardenObjectVO ends
			// the loop.
			while (!vo.isMaxProductNum)
			{
				if (Time.realtimeSinceStartup - startTime < 1.0f)
				{
					yield return null;
					continue;
				}
				currentRemainSec = currentRemainSec - 1;
				if (currentRemainSec <= 0)
				{
					canGetProducts = true;
					// Restarts from the interval, e.g. 30 minutes gives 1800 seconds, while
					// canGetProducts stays true.
					currentRemainSec = vo.product_interval_minutes * 60;
				}
				startTime = Time.realtimeSinceStartup;
				ShowTimer();
			}
			ShowTimer();
		}

		/// <summary>
		/// 時間を表示するよ
		/// </summary>
		private void ShowTimer()
		{
			var anim = canGetPlate.GetComponent<Animator>();
			if (canGetProducts)
			{
				timerPlate.SetActive(false);
				canGetPlate.SetActive(true);
				if (anim != null && !isPlaying)
				{
					anim.Play("Start", 0, 0f);
					isPlaying = true;
				}
			}
			else
			{
				isPlaying = false;
				timerPlate.SetActive(true);
				canGetPlate.SetActive(false);
				timerText.text = ConvertSecToRemainTimeString();
			}
		}

		/// <summary>
		/// 残り時間に変換してくれる
		/// </summary>
		/// <returns></returns>
		private string ConvertSecToRemainTimeString()
		{
			string result = "あと";
			int hour = 0;
			int min = 0;
			int tmp = 0;
			float f = currentRemainSec;

			// Example: 3725 s gives hour 1, min 2, tmp 5, so the text is "あと1時間2分". 45 s gives
			// "あと1分未満". Leftover seconds are dropped whenever there are hours or minutes.
			hour = (int)f / 60 / 60;
			min = ((int)f - hour * 60 * 60) / 60;
			tmp = (int)f - (min * 60 + hour * 60 * 60);

			string hourStr = hour.ToString("D1");
			string minStr = min.ToString("D1");

			if (hour > 0)
			{
				result = result + hourStr + "時間";
			}
			if (min > 0)
			{
				result = result + minStr + "分";
			}
			if (tmp > 0 && min <= 0 && hour <= 0)
			{
				result = "あと1分未満";
			}
			return result;
		}
	}
}
