using System;

namespace Core.VO
{
	/// <summary>
	/// The access point's reply: the hosts to use, the assets version and whether this client
	/// version may start.
	/// </summary>
	[Serializable]
	public class AccessPointVO : BaseVO
	{
		public enum ApStatus
		{
			Normal = 0,
			Expired = 1,
			Error = 2,
		}

		public string api_host;
		public string site_host;
		public string asset_host;
		public string assets_version;
		public Environment environment;
		public ApStatus status;
		public string message;
	}
}
