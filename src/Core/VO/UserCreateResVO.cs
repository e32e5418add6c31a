/*
 * Response shapes for account creation, login, transfer-code issuing and account transfer.
 */
using System;

namespace Core.VO
{
	/// <summary>
	/// user
	/// </summary>
	[Serializable]
	public class UserCreateResVO : BaseVO
	{
		/// <summary>
		/// `UserProxy.Create` saves this value into the `Uuid` singleton.
		/// </summary>
		public string uuid;
	}
	[Serializable]
	public class UserLoginResVO : BaseVO
	{
		public string assets_version;
		/// <summary>
		/// When true, `UserProxy.Login` also marks the terms as agreed.
		/// </summary>
		public bool created_player;
	}

    /// <summary>
    /// [POST] 引き継ぎコード発行
    /// </summary>
    [Serializable]
    public class UserCreateTransferCodeResVO : BaseVO
    {
        public string transfer_code;
    }

    /// <summary>
    /// [POST] 別アカウント/スマホデータ引き継ぎ
    /// </summary>
    [Serializable]
    public class UserTransferResVO : BaseVO
    {
        public int new_player_id;
    }
}
