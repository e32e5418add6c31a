/*
 * Drives the SP gauge button in battle. SetPointNum takes each new SP total: a rise starts GainSp,
 * which redraws the gauge one point per frame through NormalizeValue, while a drop or an equal
 * value is drawn at once. NormalizeValue fills the two gauge images, sets the number, switches the
 * glow and loop objects at 50 and 100, and stores the drawn value in gainNum, so the next rise
 * starts from what is on screen. selectMax moves between 3 and 1 through the special-mode methods.
 * EnableButtonIfNeeded compares currentNum with sp_points.ability, so SetSpPoints must run before
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using Jalriren.Cri;
using Core.Battle.Message;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes.Battle
{
	[RequireComponent(typeof(Button))]
	public class BattleSp : BattleBaseScript
	{
		public const int SELECT_MAX_NORMAL = 3;
		public const int SELECT_MAX_SPECIAL = 1;
		
		[SerializeField]
		Button button;
		[SerializeField]
		Image gauge50;
		[SerializeField]
		Image gauge100;
		[SerializeField]
		Shared.Number spNumber;
		[SerializeField]
		Image glow50;
		[SerializeField]
		Image glow100;
		[SerializeField]
		GameObject spEffect;
		[SerializeField]
		Animator notice;
		[SerializeField]
		Animator loop;
		[SerializeField]
		GameObject loop_rot50;
		[SerializeField]
		GameObject loop_rot100;

		/// <summary>
		/// co is the running notice animation and gainCo the running rise animation; SetPointNum
		/// stops both before it starts toward a new target.
		/// </summary>
		IEnumerator co;
		IEnumerator gainCo;
		
		/// <summary>
		/// Value last drawn on the gauge; while GainSp runs it trails currentNum, which already
		/// holds the target.
		/// </summary>
		int gainNum;
		
		protected override void Start()
		{
			// selectMax stays 0 until Start runs.
			selectMax = SELECT_MAX_NORMAL;
		}

		public SpPoints sp_points { get; private set; }

		public void SetSpPoints(SpPoints sp_points)
		{
			this.sp_points = sp_points;
			// Resets the total to 0; a higher currentNum is drawn as 0 at once, with no animation.
			SetPointNum(0);
		}

		public void SetListener(UnityEngine.Events.UnityAction action)
		{
			button.SetListener(action);
		}

		/// <summary>
		/// 同時に選択できる最大数
		/// </summary>
		public int selectMax { get; private set; }
		/// <summary>
		/// 現在SP値
		/// </summary>
		public int currentNum { get; private set; }
		
		public void EnableSpecialMode()
		{
			selectMax = SELECT_MAX_SPECIAL;
		}

		public void DisableSpecialMode()
		{
			selectMax = SELECT_MAX_NORMAL;
		}

		public void EnableButtonIfNeeded()
		{
			// Reads sp_points.ability, so SetSpPoints must already have been called.
			if (!IsAbilityUsable()) return;
			EnableButton();
		}

		public void EnableButton()
		{
			button.interactable = true;
			var white = ColorExtensions.ToColor(0xffffffff);
			gauge50.color = white;
			gauge100.color = white;
			glow50.color = white;
			glow100.color = white;
		}

		public void DisableButton()
		{
			button.interactable = false;
		}

		/// <summary>
		/// Unlike DisableButton, also grays the gauges and glows; EnableButton turns them white
		/// again.
		/// </summary>
		public void SpDisableButton()
		{
			button.interactable = false;
			var gray = ColorExtensions.ToColor(0x7c7c7cff);
			gauge50.color = gray;
			gauge100.color = gray;
			glow50.color = gray;
			glow100.color = gray;
		}

		public void SetPointNum(int nextNum)
		{
			// A new target cuts off an unfinished rise and hides its notice; the next rise starts
			// from gainNum, the value drawn when it was cut off.
			if (gainCo != null) {
				StopCoroutine(gainCo);
				gainCo = null;
				if (co != null) {
					StopCoroutine(co);
					notice.gameObject.SetActive(false);
					co = null;
				}
			}
			// Example: gainNum and currentNum 40, nextNum 60: GainSp draws 40 through 60 over 21
			// frames and starts the notice when it reaches 50.
			if (currentNum < nextNum) {
				gainCo = GainSp(nextNum);
				StartCoroutine(gainCo);
			} else if (currentNum > nextNum) {
				NormalizeValue(nextNum);
			} else if (currentNum == nextNum) {
				NormalizeValue(nextNum);
			}
			// Set at once, so IsAbilityUsable sees the target while the gauge is still animating.
			currentNum = nextNum;
		}

		IEnumerator GainSp(int nextNum)
		{
			var startNum = gainNum;
			var tmpCurrent = gainNum;

			StartCoroutine(StartSpEffect());
			// The bound is inclusive, so the last frame draws nextNum itself.
			while (tmpCurrent <= nextNum) {
				NormalizeValue(tmpCurrent);
				// Stays true for every value past a threshold; co is not cleared when the notice
				// ends, so the notice plays at most once per rise.
				if ((startNum < 50 && tmpCurrent >= 50) || (startNum < 100 && tmpCurrent >= 100)) {
					if (co == null)
					{
						co = StartNoticeEffect();
						StartCoroutine(co);
					}
				}
				yield return null;
				tmpCurrent++;
			}
			// Ends the notice with the rise, even if its animation has not finished.
			if (co != null)
			{
				StopCoroutine(co);
				notice.gameObject.SetActive(false);
				co = null;
			}
			NormalizeValue(nextNum);
		}

		/// <summary>
		/// Example: 75 gives gauge100 (75-50)/50 = 0.5 and gauge50 1.5, which Image.fillAmount
		/// clamps to 1; 30 gives 0 and 0.6.
		/// </summary>
		void NormalizeValue(int num)
		{
			if (num >= 100)
			{
				gauge100.fillAmount = 1;
			}
			else if (num >= 50)
			{
				gauge100.fillAmount = (num - 50) / 50f;
			}
			else
			{
				gauge100.fillAmount = 0;
			}

			gauge50.fillAmount = num / 50f;
			spNumber.SetNum(num, uint.MaxValue, 0);

			if (num >= 100) {
				glow100.SetActive(true);
				glow50.SetActive(false);
				loop_rot100.gameObject.SetActive(true);
				loop_rot50.gameObject.SetActive(true);
				loop.gameObject.SetActive(true);
			} else if (num >= 50) {
				glow100.SetActive(false);
				glow50.SetActive(true);
				loop_rot100.gameObject.SetActive(false);
				loop_rot50.gameObject.SetActive(true);
				loop.gameObject.SetActive(true);
			} else {
				glow100.SetActive(false);
				glow50.SetActive(false);
				loop_rot100.gameObject.SetActive(false);
				loop_rot50.gameObject.SetActive(false);
				loop.gameObject.SetActive(false);
				}
            // Every draw path ends here, so gainNum always matches the displayed value.
            gainNum = num;
        }

		IEnumerator StartSpEffect()
		{
			// Not stored in co or gainCo, so SetPointNum does not stop it; it shows the effect for
			// one frame plus 0.3 seconds.
			scene.se.Play(CriConsts.SeBattleSystem.SpAdd01);
			spEffect.SetActive(true);
			yield return null;
			yield return new WaitForSeconds(0.3f);
			spEffect.SetActive(false);
		}

		IEnumerator StartNoticeEffect()
		{
			notice.gameObject.SetActive(true);
			yield return null;
			// The one-frame yield before this lets the Animator start layer 0 before the wait
			// checks it.
			yield return new Shared.WaitForAnimation(notice, 0);
			notice.gameObject.SetActive(false);
		}

		bool IsAbilityUsable()
		{
			// True when the SP total reaches the ability cost.
			return currentNum >= sp_points.ability;
		}
	}
}
