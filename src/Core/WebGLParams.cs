using UnityEngine;

namespace Core
{
	/// <summary>
	/// Sets ServerConfig's hosts from the page a WebGL build runs in. App and DevLoginScene add it
	/// only on WebGL.
	/// </summary>
	public class WebGLParams : MonoBehaviour
	{
		/// <summary>
		/// Reads the page URL's query parameters, named as the access point's reply names them.
		/// </summary>
		public void GetParam()
		{
			var url = Application.absoluteURL;
			var config = ServerConfig.Instance;
			foreach (var pair in url.Substring(url.IndexOf('?') + 1).Split('&'))
			{
				var param = pair.Split(new[] { '=' }, 2);
				if (param.Length < 2)
				{
					continue;
				}
				var value = System.Uri.UnescapeDataString(param[1]);
				switch (param[0])
				{
					case "api_host": config.SetApiHost(value); break;
					case "site_host": config.SetSiteHost(value); break;
					case "asset_host": config.SetAssetHost(value); break;
					case "assets_version": config.SetAssetsVersion(value); break;
					case "environment": config.SetEnvironment((Environment) System.Enum.Parse(typeof(Environment), value, true)); break;
				}
			}
		}
	}
}
