using Core;

namespace Shared.Utils
{
	/// <summary>
	/// Pages of the game's site, all under ServerConfig's site host.
	/// </summary>
	public class URLUtil
	{
		public static string GetHelp() {
			return ServerConfig.Instance.siteHost + "/help";
		}

		public static string GetInformation() {
			return ServerConfig.Instance.siteHost + "/information";
		}

		public static string GetTerms() {
			return ServerConfig.Instance.siteHost + "/terms";
		}
	}
}
