/*
 * Handshake request with a fixed channel, protocol version "1.0" and the connection types from
 * Config. id is not set here.
 */
using System;
using Faye;

namespace Core.Faye.Command {
	[Serializable]
	public class HandshakeCommand : FayeCommand {
		public string version;
		public string supportedConnectionTypes;

		public HandshakeCommand() {
			channel = Channel.HANDSHAKE;
			version = "1.0";
			supportedConnectionTypes = Config.MANDATORY_CONNECTION_TYPES;
		}
	}
}
