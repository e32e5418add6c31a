namespace Faye
{
	/// <summary>
	/// The connection types offered in the handshake, as a JSON array; the client only has the
	/// websocket transport.
	/// </summary>
	public static class Config
	{
		public const string MANDATORY_CONNECTION_TYPES = "[\"websocket\"]";
	}
}
