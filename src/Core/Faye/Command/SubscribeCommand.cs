/*
 * Subscribe request on Channel.SUBSCRIBE that names the client id and the subscription it asks
 * for.
 */
using System;

namespace Core.Faye.Command {
	using global::Faye;
	
	[Serializable]
	public class SubscribeCommand : FayeCommand {
		public string clientId;
		public string subscription;

		public SubscribeCommand( string clientId, string subscription ) {
			channel = Channel.SUBSCRIBE;
			this.clientId = clientId;
			this.subscription = subscription;
		}
	}
}
