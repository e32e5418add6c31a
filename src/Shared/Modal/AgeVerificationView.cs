/*
 * Sends the birth year and month typed into two fields as an age verification request and passes
 * the response to the callback stored by Init; on failure an error window shows the exception
 * message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Shared.Modal
{
	public class AgeVerificationView : BaseScript
	{
		[SerializeField]
		private InputField year;
		[SerializeField]
		private InputField month;
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Button decideButton;

		private Action<AgeVerificationResVO> onFinish;

		/// <summary>
		/// Must run before the decide button is used, as OnDecide calls the stored onFinish.
		/// </summary>
		public void Init(Action<AgeVerificationResVO> onFinish, Action onClose)
		{
			this.onFinish = onFinish;

			closeButton.SetListener(() => onClose());
			decideButton.SetListener(OnDecide);
		}

		private void OnDecide()
		{
			App.proxy.iap.AgeVerification(year.text.ToInt(), month.text.ToInt()).Done((vo) =>
			{
				onFinish(vo);
			}).Catch(ShowError);
		}

		private void ShowError(Exception e)
		{
			App.layer.modal.OpenErrorWindow("エラー", e.Message);
		}

		public void Show()
		{
			SetActive(true);
		}

		public void Hide()
		{
			SetActive(false);
		}
	}
}
