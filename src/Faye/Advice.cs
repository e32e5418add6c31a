using LitJson;

namespace Faye
{
	/// <summary>
	/// The server's advice: what to do when a connection ends, and the interval and timeout in
	/// milliseconds. Update keeps the values a reply leaves out.
	/// </summary>
	public class Advice
	{
		public enum Reconnect
		{
			RETRY,
			HANDSHAKE,
			NONE
		}

		public Reconnect reconnect = Reconnect.RETRY;
		public int interval = 0;
		public int timeout = 60000;

		public void Update(JsonData json)
		{
			if (json.Keys.Contains("reconnect")) {
				switch ((string)json["reconnect"]) {
					case "handshake": this.reconnect = Reconnect.HANDSHAKE; break;
					case "none":      this.reconnect = Reconnect.NONE;      break;
					default:          this.reconnect = Reconnect.RETRY;     break;
				}
			}
			if (json.Keys.Contains("interval")) this.interval = ToInt(json["interval"]);
			if (json.Keys.Contains("timeout"))  this.timeout  = ToInt(json["timeout"]);
		}

		private static int ToInt(JsonData value)
		{
			if (value.IsInt)  return (int)value;
			if (value.IsLong) return (int)(long)value;
			return (int)(double)value;
		}
	}
}
