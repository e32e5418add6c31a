/*
 * Holds one channel handler and its state: Client sets subscribed when the server confirms, while
 * cancel and unsubscribe only set a private flag and send nothing to the server.
 */
using System;
using LitJson;
using Shared;

namespace Faye
{
	public class Subscription
	{
		public string channel;
		public Action<JsonData> _callback;
		private bool _cancelled;
		public bool subscribed;
		public Promise<Int32> promise;
		
		public Subscription(string a_channel, Action<JsonData> callback)
		{
			this.channel    = a_channel;
			this._callback  = callback;
			this._cancelled = false;
			this.subscribed = false;
			this.promise	= new Promise<Int32>();
		}

		public Action<JsonData> callback
		{
			get { return this._callback; }
		}

		public void cancel()
		{
			if (this._cancelled) return;
			this._cancelled = true;
		}

		public void unsubscribe() {
			cancel();
		}
	}
}
