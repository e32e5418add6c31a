/*
 * Holds the current server hosts, access token, access point status and message, environment and
 * assets version in one lazily created object. The host setters ignore null or empty input and
 * strip trailing slashes. Derived URLs such as assetBundleHost can then append a path without
 * doubling the slash.
 */
using Core.VO;
using AccessPointVO = Core.VO.AccessPointVO;

namespace Core
{
	public class ServerConfig
	{
		private static ServerConfig _instance = null;
		public int game_type = 0;
		public string apiHost = null;
		public string siteHost = null;
		public string assetHost = null;
		public string accessToken = null;
		public string apMessage = null;
		public AccessPointVO.ApStatus apStatus = AccessPointVO.ApStatus.Error;

		public string assetBundleHost
		{
			get
			{
				// While assetHost is null or empty, this returns just the suffix.
				return assetHost + "/asset_bundles/";
			}
		}

		public string assetsVersion
		{
			get;
			private set;
		}

		public Environment environment
		{
			get;
			private set;
		}

		public static ServerConfig Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ServerConfig();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Empties only the three hosts and the token; status, message, environment, game_type and
		/// assets version keep their values.
		/// </summary>
		public void Reset()
		{
			apiHost = string.Empty;
			siteHost = string.Empty;
			assetHost = string.Empty;
			accessToken = string.Empty;
		}

		public void SetApiHost(string apiHost)
		{
			if (apiHost.IsNullOrEmpty())
			{
				return;
			}

			if (apiHost.EndsWith("/"))
			{
				// TrimEnd removes every trailing slash, so "host//" is stored as "host".
				apiHost = apiHost.TrimEnd('/');
			}
			this.apiHost = apiHost;
		}

		public void SetEnvironment(Environment environment)
		{
			this.environment = environment;
		}

		public void SetSiteHost(string siteHost)
		{
			if (siteHost.IsNullOrEmpty())
			{
				return;
			}

			if (siteHost.EndsWith("/"))
			{
				siteHost = siteHost.TrimEnd('/');
			}
			this.siteHost = siteHost;
		}

		public void SetAssetHost(string assetHost)
		{
			if (assetHost.IsNullOrEmpty())
			{
				return;
			}

			if (assetHost.EndsWith("/"))
			{
				assetHost = assetHost.TrimEnd('/');
			}
			this.assetHost = assetHost;
		}

		public void SetAssetsVersion(string assetsVersion)
		{
			this.assetsVersion = assetsVersion;
		}

		public void SetApStatus(AccessPointVO.ApStatus apStatus)
		{
			this.apStatus = apStatus;
		}

		public void SetApMessage(string apMessage)
		{
			this.apMessage = apMessage;
		}
	}
}
