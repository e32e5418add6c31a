using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core;

namespace Scenes.Friend
{
	/// <summary>
	/// Search dialog: takes a friend ID and hands it to the scene. Search stays disabled while the
	/// field is empty.
	/// </summary>
	public class FriendSearchDialogView : BaseScript
	{
		[SerializeField] private Button modalButton;
		[SerializeField] private WebGLNativeInputField profileIdField;
		[SerializeField] private Button searchButton;
		[SerializeField] private Button cancelButton;

		public void Init(UnityAction<string> onClickSearch)
		{
			modalButton.SetListener(Hide);
			cancelButton.SetListener(Hide);
			// Cleared first so a second Init does not add a second handler.
			profileIdField.onValueChanged.RemoveAllListeners();
			profileIdField.onValueChanged.AddListener(str =>
			{
				searchButton.SetInteractable(profileIdField.text != string.Empty);
			});
			searchButton.SetListener(() => onClickSearch(profileIdField.text));
		}

		/// <summary>
		/// Each opening starts with an empty field.
		/// </summary>
		public void Show()
		{
			profileIdField.text = string.Empty;
			searchButton.SetInteractable(false);
			SetActive(true);
		}

		public void Hide()
		{
			SetActive(false);
		}
	}
}
