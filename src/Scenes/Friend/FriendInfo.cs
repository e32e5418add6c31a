/*
 * Holds one row of the friend list: the friend record, the scene assets, the row type and the
 * panel-tap, accept and reject actions, where onReject is null when not given.
 */
using System;
using Core.VO;

namespace Scenes.Friend {

	public class FriendInfo {
		
		public FriendVO friendVO;
		public SceneAssets assets;
		public FriendInfoType infoType;
		public Action<FriendVO> onPanelTap;
		public Action<FriendVO> onAccept;
		public Action<FriendVO> onReject;

		public FriendInfo(
			SceneAssets assets, FriendVO friendVO, FriendInfoType infoType,
			Action<FriendVO> onPanelTap, Action<FriendVO> onAccept, Action<FriendVO> onReject = null) {
			this.assets = assets;
			this.friendVO = friendVO;
			this.infoType = infoType;
			this.onPanelTap = onPanelTap;
			this.onAccept = onAccept;
			this.onReject = onReject;
		}

	}

}
