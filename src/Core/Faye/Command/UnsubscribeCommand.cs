/*
 * Unsubscribe request on Channel.UNSUBSCRIBE. It mirrors SubscribeCommand by naming a client id
 * and the subscription to drop.
 */
using System;

namespace Core.Faye.Command {
	using global::Faye;
	
	[Serializable]
	public class UnsubscribeCommand : FayeCommand {
		public string clientId;
		public string subscription;

		public UnsubscribeCommand( string clientId, string subscription ) {
			channel = Channel.UNSUBSCRIBE;
			this.clientId = clientId;
			this.subscription = subscription;
		}
	}
}
