/*
 * Fills the friend table with rows built from friend records. Each Show method sorts its records
 * by last_accessed_seconds and wraps each record in a FriendInfo with that tab's row type and
 * callbacks. It then replaces the table data and redraws. Init must run first, because the stored
 * assets are copied into every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.VO;
using Shared;

namespace Scenes.Friend {

	public class FriendListView : TableViewController<FriendInfo> {

		private SceneAssets assets;

		public void Init(SceneAssets assets) {
			this.assets = assets;
		}

		public void Show(List<FriendInfo> tableData) {
			this.tableData = tableData;
			UpdateContents(true);
		}

		/// <summary>
		/// Every row has the same fixed height, whatever its index.
		/// </summary>
		protected override float CellHeightAtIndex (int index)
		{
			return 114.0f;
		}

		public void ShowFriend(List<FriendVO> frinedVOs, bool sortOrder, Action<FriendVO> onPanelTap, Action<FriendVO> onClickRemoveFriend) {
			List<FriendVO> orderedList = OrderedList(frinedVOs, sortOrder);
			List<FriendInfo> list = orderedList.Select(vo => {
				// Friend rows have no accept action, and the remove callback goes into the reject
				// slot.
				return new FriendInfo(assets, vo, FriendInfoType.FRIEND, onPanelTap, null, onClickRemoveFriend);
			})
			.ToList();
			Show(list);
		}

		public void ShowApply(List<FriendVO> friendVOs, bool sortOrder, Action<FriendVO> onPanelTap, Action<FriendVO> onClickRemoveApply) {
			List<FriendVO> orderedList = OrderedList(friendVOs, sortOrder);
			List<FriendInfo> list = orderedList.Select(vo => {
				// Application rows use the same layout, with no accept action and the cancel
				// callback in the reject slot.
				return new FriendInfo(assets, vo, FriendInfoType.APPLY, onPanelTap, null, onClickRemoveApply);
			})
			.ToList();
			Show(list);
		}

		public void ShowApproval(List<FriendVO> friendVOs, bool sortOrder, Action<FriendVO> onPanelTap, Action<FriendVO> onClickAcceptApproval, Action<FriendVO> onClickRejectApproval) {
			List<FriendVO> orderedList = OrderedList(friendVOs, sortOrder);
			List<FriendInfo> list = orderedList.Select(vo => {
				return new FriendInfo(assets, vo, FriendInfoType.APPROVAL, onPanelTap, onClickAcceptApproval, onClickRejectApproval);
			})
			.ToList();
			Show(list);
		}

		private List<FriendVO> OrderedList(List<FriendVO> friendVOs, bool sortOrder) {
			// With true the list runs from the highest last_accessed_seconds to the lowest, and
			// with false the reverse. The input list stays unchanged and a new list is returned.
			var orderedList = sortOrder
				? friendVOs.OrderByDescending(i => i.last_accessed_seconds)
				: friendVOs.OrderBy(i => i.last_accessed_seconds);
			return orderedList.ToList();
		}
	}
}
