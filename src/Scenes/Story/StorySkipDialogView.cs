/*
 * Shows a skip confirmation dialog: the modal and cancel buttons only close it, while the skip
 * button runs the callback passed to Init and then closes it.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Story
{
	public class StorySkipDialogView : BaseScript
	{
		[SerializeField]
		private Button modalButton;

		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private Button skipButton;

		System.Action onClick;

		public void Init(System.Action onClick)
		{
			this.onClick = onClick;

			modalButton.SetListener(Hide);
			cancelButton.SetListener(Hide);
			skipButton.SetListener(OnClick);
		}

		public void Show()
		{
			SetActive(true);
		}

		public void Hide()
		{
			SetActive(false);
		}

		void OnClick()
		{
			// The callback runs before the dialog hides, and it is set only by Init.
			onClick.Invoke();
			Hide();
		}
	}
}
