using LitJson;

namespace Faye
{
	/// <summary>
	/// One Bayeux message, built by key (message["channel"] = ...) and sent as its JSON object.
	/// </summary>
	public class Message : JsonData
	{
		public string id
		{
			get { return (this.Keys.Contains("id")) ? (string)this["id"] : null; }
			set { this["id"] = value; }
		}
	}
}
