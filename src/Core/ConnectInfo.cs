/*
 * Serializable pair of a server URL string and a password string.
 */
using System;

namespace Core {
	[Serializable]
	public class ConnectInfo {
		public string serverURL;
		public string password;
	}
}
