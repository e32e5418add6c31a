/*
 * Disconnect request for a client id. It sets the literal "/meta/disconnect" channel string
 * instead of a Channel constant.
 */
using System;

namespace Core.Faye.Command {
	using Faye;
	
	[Serializable]
	public class DisconnectCommand : FayeCommand {
		public string clientId;

		public DisconnectCommand( string clientId ) {
			this.channel = "/meta/disconnect";
			this.clientId = clientId;
		}
	}
}
