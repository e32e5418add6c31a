/*
 * Bayeux connect request for Faye. It sets the connect channel and stores the client id and the
 * connection type.
 */
using System;

namespace Core.Faye.Command {
	using global::Faye;
	
	[Serializable]
	public class ConnectCommand : FayeCommand {
		public string clientId;
		public string connectionType;

		public ConnectCommand( string clientId, string connectionType ) {
			channel = Channel.CONNECT;
			this.clientId = clientId;
			this.connectionType = connectionType;
		}
	}
}
