/*
 * A speech balloon with an emotion icon. It pops in with a punch-scale tween, and on hide fades
 * out while drifting up, then deactivates itself.
 */
using UnityEngine;

namespace Scenes.Garden
{
	public class GardenBalloon : MonoBehaviour
	{
		[SerializeField]
		private SpriteRenderer balloon;
		[SerializeField]
		private SpriteRenderer emotion;

		public void SetBalloon(Sprite sprite = null)
		{
			balloon.sprite = sprite;
		}

		public void SetEmotion(Sprite sprite)
		{
			emotion.sprite = sprite;
		}

		private void Awake()
		{
		}

		public void Show()
		{
			// Already showing, so it returns early and the pop tween does not restart.
			if(isActiveAndEnabled)
			{
				return;
			}

			gameObject.SetActive(true);

			balloon.color = Color.white;
			emotion.color = Color.white;
			transform.localPosition = new Vector3(0.0f, 2.5f, 0.0f);
			iTween.PunchScale(gameObject, iTween.Hash("x", 1.02f, "y", 1.02f, "time", (0.5f), "islocal", true));
		}

		public void Hide()
		{
			if(!isActiveAndEnabled)
			{
				return;
			}

			// iTween calls SetValue on each update with alpha going from 1 to 0 over 0.3 seconds,
			// then calls OnHideComplete. Both are called by name, so renaming either one breaks
			// hiding.
			iTween.ValueTo(gameObject, iTween.Hash("from", (1.0f), "to", (0.0f), "time", 0.3f, "onupdate", "SetValue", "oncomplete", "OnHideComplete", "oncompletetarget", gameObject));
		}

		public void HideImmediate()
		{
			if(!isActiveAndEnabled)
			{
				return;
			}

			iTween.StopByName(gameObject, "value");
			OnHideComplete();
		}

		private void SetValue(float alpha)
		{
			var color = new Color(1.0f, 1.0f, 1.0f, alpha);

			balloon.color = color;
			emotion.color = color;
			// The balloon rises as it fades. Starting from the 2.5 set in Show, alpha 0.5 gives y
			// 2.65 and alpha 0 gives 2.8.
			transform.localPosition = new Vector3(0.0f, 2.5f + (1.0f - alpha) * 0.3f, 0.0f);
		}

		private void OnHideComplete()
		{
			gameObject.SetActive(false);
		}
	}
}
