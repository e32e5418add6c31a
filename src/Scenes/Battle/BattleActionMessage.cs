/*
 * Shows a battle text banner: it activates itself, styles the text, plays animator states and
 * deactivates once they finish. Show runs the Start, hold, End sequence as its own coroutine.
 * ShowSpName is yielded by the caller and plays one SpName state with a different size and colour.
 */
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Core;
using Core.VO;
using System.Collections;

namespace Scenes.Battle
{
	public class BattleActionMessage : BaseScript
	{
		[SerializeField] private Text message;
		[SerializeField] private Image bg;

		public void Show(string msg)
		{
			gameObject.SetActive(true);
			StartCoroutine(ShowInternal(msg));
		}
		
		private IEnumerator ShowInternal(string msg)
		{
			message.text = msg;
			message.fontSize = 28;
			message.color = ColorExtensions.ToColor(0xFFFFFFFF);

			var anim = GetComponent<Animator>();

			anim.Play("Start", 0, 0f);
			// Waits one frame so the Play call takes effect before WaitForAnimation checks the
			// animator.
			yield return null;

			yield return new WaitForAnimation(anim, 0, 1);
			// Keeps the banner fully shown between the Start and End animations.
			yield return new WaitForSeconds (1.2f);

			anim.Play("End", 0, 0f);
			yield return null;

			yield return new WaitForAnimation(anim, 0, 1);
			gameObject.SetActive(false);
		}

		public IEnumerator ShowSpName(string msg)
		{
			gameObject.SetActive(true);
			message.text = msg;
			message.fontSize = 30;
			message.color = ColorExtensions.ToColor(0xFFD548FF);

			var anim = GetComponent<Animator>();

			anim.Play("SpName", 0, 0f);
			yield return null;

			yield return new WaitForAnimation(anim, 0, 1);

			gameObject.SetActive(false);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
