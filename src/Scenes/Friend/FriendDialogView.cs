/*
 * A single reusable popup that confirms an action on one friend record or shows that friend's
 * details. Show sets it up as a yes/no confirmation with the apply and cancel buttons. ShowDetail
 * sets it up as a read-only card with profile and garden-visit buttons. Both fill the profile
 * fields through SetFriendProfile and the texts through ShowText, then activate the object.
 * ShowText stores a result message that OnClickYes later passes to the caller's callback, so that
 * message always matches the most recent Show or ShowDetail call.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;
using Scenes.Home;
using Scenes.Garden;

namespace Scenes.Friend
{
	public class FriendDialogView : BaseScript
	{
		/// <summary>
		/// Each value picks the title, the description, the apply-button label sprite and the
		/// result message in ShowText.
		/// </summary>
		public enum DialogType
		{
			Send,
			Approval,
			Remove,
			Cancel,
			Deny,
			Detail,
		}

		[SerializeField] private Button modalButton;
		[SerializeField] private Text dialogTitle;
		[SerializeField] private Text dialogDescription;
		[SerializeField] private Text playerName;
		[SerializeField] private Text loginAt;
		[SerializeField] private Image icon;
		[SerializeField] private Number rank;
		[SerializeField] private Number power;
		[SerializeField] private Text comment;
		[SerializeField] private Button profileButton;
		[SerializeField] private Button gardenVisitButton;
		[SerializeField] private Button applyButton;
		[SerializeField] private Button cancelButton;
		[SerializeField] private Sprite buttonLabelSend;
		[SerializeField] private Sprite buttonLabelApproval;
		[SerializeField] private Sprite buttonLabelRemove;
		[SerializeField] private Sprite buttonLabelCancel;
		[SerializeField] private Sprite buttonLabelDeny;

		/// <summary>
		/// ShowText sets this and the apply button reads it when clicked; Detail sets it to an
		/// empty string.
		/// </summary>
		private string returnMessage;

		public void Show(FriendVO vo, Sprite titleSprite, DialogType dialogType, UnityAction<FriendVO, string> onClickYes, UnityAction onClickNo = null)
		{
			// Tapping the backdrop only hides the dialog and, unlike the cancel button, never runs
			// onClickNo.
			modalButton.SetListener(Hide);
			cancelButton.SetListener(() => OnClickNo(onClickNo));
			// The vo is captured here, so confirming refers to the record the dialog was opened
			// with.
			applyButton.SetListener(() => OnClickYes(vo, onClickYes));

			applyButton.SetActive(true);
			cancelButton.SetActive(true);
			profileButton.SetActive(false);
			gardenVisitButton.SetActive(false);

			SetFriendProfile(vo, titleSprite);
			ShowText(dialogType);

			SetActive(true);
		}

		public void ShowDetail(FriendVO vo, Sprite titleSprite, DialogType dialogType, UnityAction<FriendVO> onClickProfile)
		{
			modalButton.SetListener(Hide);
			gardenVisitButton.SetListener(() => VisitFriendGarden(vo));

			profileButton.SetListener(() => onClickProfile(vo));
			gardenVisitButton.SetActive(true);
			// Detail mode has no confirmation action: the apply button is hidden, and cancel just
			// closes the popup with no callback.
			applyButton.SetActive(false);
			cancelButton.SetListener(() => OnClickNo(null));
			cancelButton.SetActive(true);
			profileButton.SetActive(true);
			gardenVisitButton.SetActive(true);

			SetFriendProfile(vo, titleSprite);
			ShowText(dialogType);

			SetActive(true);
		}

		private void SetFriendProfile(FriendVO vo, Sprite titleSprite)
		{
			playerName.text = vo.name;
			icon.sprite = titleSprite;
			loginAt.text = vo.LoginAtStr;
			rank.SetNum(vo.rank, uint.MaxValue, 0);
			power.SetNum(vo.deck_power, uint.MaxValue, 0);
			comment.text = vo.comment;
		}

		public void Hide()
		{
			SetActive(false);
		}

		private void VisitFriendGarden(FriendVO friendVO)
		{
			// Fetches the friend's garden by garden_id and, once the request is done, loads the
			// garden scene in visit mode labelled with the friend's name.
			App.proxy.garden.Get(friendVO.garden_id).Done(gardenVO =>
			{
				GardenScene.Load(gardenVO, GardenMode.Visit, friendVO.name);
			});
		}

		public void OnClickYes(FriendVO vo, UnityAction<FriendVO, string> onClickApply)
		{
			// The dialog hides before the callback runs, and the callback receives the message
			// stored by the last ShowText.
			Hide();
			onClickApply(vo, returnMessage);
		}

		public void OnClickNo(UnityAction onClickNo)
		{
			Hide();
			
			if (onClickNo != null) {
				onClickNo();
			}
		}

		private void ShowText(DialogType dialogType)
		{
			// The label image is looked up on every call by the child name "Label" under the apply
			// button.
			Image label = applyButton.gameObject.FindDeep<Image>("Label");

			switch (dialogType) {
			case DialogType.Send:
				dialogTitle.text = "フレンド検索結果";
				dialogDescription.text = "フレンド申請を送りますか？";
				label.sprite = buttonLabelSend;
				returnMessage = "申請しました。";
				break;
			case DialogType.Approval:
				dialogTitle.text = "リクエスト承認";
				dialogDescription.text = "リクエストを承認しますか？";
				label.sprite = buttonLabelApproval;
				returnMessage = "承認しました。";
				break;
			case DialogType.Remove:
				dialogTitle.text = "フレンド解除";
				dialogDescription.text = "フレンド解除しますか？";
				label.sprite = buttonLabelRemove;
				returnMessage = "解除しました。";
				break;
			case DialogType.Cancel:
				dialogTitle.text = "フレンド申請取り消し";
				dialogDescription.text = "フレンド申請を取り消しますか？";
				label.sprite = buttonLabelCancel;
				returnMessage = "申請を取り消しました。";
				break;
			case DialogType.Deny:
				dialogTitle.text = "リクエスト拒否";
				dialogDescription.text = "リクエストを拒否しますか？";
				label.sprite = buttonLabelDeny;
				returnMessage = "拒否しました。";
				break;
			// Detail leaves the label sprite as it was, because ShowDetail hides the apply button.
			case DialogType.Detail:
				dialogTitle.text = "フレンド詳細";
				dialogDescription.text = string.Empty;
				returnMessage = string.Empty;
				break;
			}
			// Resizes the label image to fit whichever sprite it now holds.
			label.SetNativeSize();
		}
	}
}
