/*
 * Publish request carrying a channel, a client id and a data string, all taken from the caller.
 */
using System;

namespace Core.Faye.Command {
	[Serializable]
	public class PublishCommand : FayeCommand {
		public string clientId;
		public string data;

		public PublishCommand( string channel, string clientId, string data ) {
			this.channel = channel;
			this.clientId = clientId;
			this.data = data;
		}
	}
}
