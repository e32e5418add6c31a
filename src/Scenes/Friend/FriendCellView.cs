/*
 * Fills one row of the friend list from a FriendInfo: the player's name, title icon, last login,
 * rank, deck power and comment, plus two action buttons. Each button is shown only when the
 * matching callback is set. Its label sprite is chosen from infoType, so the same cell serves the
 * FRIEND, APPLY and APPROVAL types.
 */
using Shared;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Friend {

	public class FriendCellView : TableViewCell<FriendInfo> {

		[SerializeField] private Text             playerName;
		[SerializeField] private Text             loginAt;
		[SerializeField] private Image            icon;
		[SerializeField] private Number           rank;
		[SerializeField] private Number           power;
		[SerializeField] private Text             comment;
		[SerializeField] private Button           panelTap;
		[SerializeField] private Button           acceptButton;
		[SerializeField] private Button           rejectButton;

		[SerializeField] private Sprite           buttonLabelApproval;
		[SerializeField] private Sprite           buttonLabelRemove;
		[SerializeField] private Sprite           buttonLabelCancel;
		[SerializeField] private Sprite           buttonLabelDeny;

		public override void UpdateContent(FriendInfo itemData) {
			
			// The listeners are set again on every update, so they call this itemData's callbacks
			// and not those of data the cell showed before.
			panelTap.SetListener( () => {
				itemData.onPanelTap(itemData.friendVO);
			});

			FriendVO vo = itemData.friendVO;

			playerName.text       = vo.name;
			icon.sprite           = itemData.assets.Find<Sprite>(vo.title.icon_path);
			loginAt.text          = vo.LoginAtStr;
			rank.SetNum(vo.rank, uint.MaxValue);
			power.SetNum(vo.deck_power, uint.MaxValue);
			comment.text          = vo.comment;

			// ラベルのスプライトは Prefab の Image が直接参照しているのではなく
			// このコントローラーから参照して書き換えている
			Image acceptLabel = acceptButton.gameObject.FindDeep<Image>("Label");
			Image rejectLabel = rejectButton.gameObject.FindDeep<Image>("Label");

			if (itemData.onAccept != null) {
				acceptButton.SetActive(true);
				acceptLabel.sprite = GetAcceptLabel(itemData.infoType);
				// SetNativeSize gives the label image the size of whichever sprite was just set.
				acceptLabel.SetNativeSize();
				acceptButton.SetListener( () => {
					itemData.onAccept(itemData.friendVO);
				});
			} else {
				acceptButton.SetActive(false);
			}

			if (itemData.onReject != null) {
				rejectButton.SetActive(true);
				rejectLabel.sprite = GetRejectLabel(itemData.infoType);
				rejectLabel.SetNativeSize();
				rejectButton.SetListener( () => {
					itemData.onReject(itemData.friendVO);
				});
			} else {
				rejectButton.SetActive(false);
			}
		}

		/// <summary>
		/// The accept label is the approval sprite for every type.
		/// </summary>
		Sprite GetAcceptLabel(FriendInfoType infoType) {
				return buttonLabelApproval;
		}

		/// <summary>
		/// FRIEND gives the remove label, APPLY the cancel label and APPROVAL the deny label; any
		/// other type leaves the sprite null.
		/// </summary>
		Sprite GetRejectLabel(FriendInfoType infoType) {
			Sprite sprite = null;

			switch (infoType) {
				case FriendInfoType.FRIEND:   sprite = buttonLabelRemove;  break;
				case FriendInfoType.APPLY:    sprite = buttonLabelCancel;   break;
				case FriendInfoType.APPROVAL: sprite = buttonLabelDeny; break;
			}

			return sprite;
		}
	}
}
