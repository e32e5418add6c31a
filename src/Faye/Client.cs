/*
 * Runs the client side of the Bayeux protocol over a Dispatcher: a handshake obtains a client id,
 * a repeating /meta/connect keeps the session alive, and subscribe, unsubscribe and publish
 * requests go out only once the session is connected. Every outgoing message gets a fresh id, and
 * a reply with that id and a "successful" field runs the callback stored for it. Replies do not
 * act on arrival; the dispatcher enqueues them in notifier, and nothing is processed until
 * HandleMessage drains that queue on the caller's thread. Server advice can change timeouts or
 * force a new handshake, and known channels are resubscribed after every successful handshake.
 */
using System;
using System.Collections.Generic;
using Shared;
using LitJson;
using UnityEngine;

namespace Faye
{
	public class Client : IDisposable
	{
		/// <summary>
		/// UNCONNECTED means no client id, CONNECTING a handshake in flight, CONNECTED a usable
		/// client id, and DISCONNECTED a deliberate Disconnect, after which Connect does nothing.
		/// </summary>
		protected enum State
		{
			UNCONNECTED = 1,
			CONNECTING,
			CONNECTED,
			DISCONNECTED
		}

		public Action<string> onTrigger;

		/// <summary>
		/// Keyed by message id; an entry is removed when its successful-bearing reply arrives, so
		/// each callback runs at most once.
		/// </summary>
		protected Dictionary<string,SendCallback>   _responseCallbacks = new Dictionary<string,SendCallback>();

		internal Notifier notifier;

		protected State _state          = State.UNCONNECTED;
		protected Advice _advice;
		private List<FayeCallback>   _connectionCallbacks = new List<FayeCallback>();
		private Dispatcher _dispatcher;
		private Channel.Set _channels = new Channel.Set();
		/// <summary>
		/// True while a /meta/connect is outstanding, so Connect sends only one at a time;
		/// CycleConnection clears it.
		/// </summary>
		private bool _connectRequest = false;
		private IDisposable _cycleConnectionTimer;
		private int _messageId = 0;


		public Client(string endpoint, object options = null)
		{
			this._dispatcher  = new Dispatcher(this, endpoint);
			this._advice      = new Advice();
			this.notifier     = new Notifier();

			// Advice timeout is in milliseconds and the dispatcher works in seconds, e.g. 45000
			// becomes 45.0.
			this._dispatcher.timeout = _advice.timeout / 1000.0f;
		}

		~Client()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		bool _disposed = false;

		/// <summary>
		/// Runs once; the finalizer passes false, so only an explicit Dispose suppresses
		/// finalization. The cycle timer is stopped first so no scheduled Connect runs against the
		/// disposed dispatcher.
		/// </summary>
		protected virtual void Dispose(bool userDisposing)
		{
			if (_disposed)
				return;

			_disposed = true;

			if (userDisposing) {
				GC.SuppressFinalize(this);		
			}

			if (this._cycleConnectionTimer != null) {
				this._cycleConnectionTimer.Dispose();
				this._cycleConnectionTimer = null;
			}

			this._state = State.UNCONNECTED;

			// dispose last
			this._dispatcher.Dispose();
			this._dispatcher = null;
		}

		private void Handshake(FayeCallback block = null) {
			// Reconnect NONE from server advice stops all further handshakes, and a session
			// already CONNECTING or CONNECTED is not restarted.
			if (this._advice.reconnect == Advice.Reconnect.NONE) return;
			if (this._state != State.UNCONNECTED) return;

			this._state = State.CONNECTING;
			UnityEngine.Debug.Log("Initiating handshake with " + this._dispatcher.endpoint);

			this._dispatcher.SelectTransport(Config.MANDATORY_CONNECTION_TYPES);

			Message message = new Message();
			message["channel"]					= "/meta/handshake";
			message["version"]					= "1.0";
			message["supportedConnectionTypes"] = this._dispatcher.connectionTypes;

			this.Send(message, delegate(JsonData response) {
				if ((bool)response["successful"]) {
					this._state = State.CONNECTED;
					this._dispatcher.clientId = (string)response["clientId"];

					UnityEngine.Debug.Log("Handshake successful: " + this._dispatcher.clientId);

					// force=true sends /meta/subscribe for each known channel without adding it to
					// the set again, restoring subscriptions tied to the previous client id.
					this.Subscribe(this._channels.Keys(), null, null, true);

					if (block != null) {
						block();
					}
				} else {
					UnityEngine.Debug.Log("Handshake unsuccessful");
					this._state = State.UNCONNECTED;
					// On failure the whole handshake is retried after dispatcher.retry seconds, 5
					// by default, with the same block.
					Timer.FromSeconds(this._dispatcher.retry, delegate {
						this.Handshake(block);
					});
				}
			});
		}

		/// <summary>
		/// Queues block until the session is connected, starting a handshake first when needed. The
		/// call made after the handshake lands in the CONNECTED branch, which runs every queued
		/// block in order and then sends /meta/connect unless one is outstanding.
		/// </summary>
		private void Connect(FayeCallback block = null) {
			if (this._advice.reconnect == Advice.Reconnect.NONE) return;
			if (this._state == State.DISCONNECTED) return;

			if (this._state == State.UNCONNECTED)
			{
				this.Handshake(delegate {
					this.Connect(block);
				});
				return;
			}

			if (block != null) {
				this._connectionCallbacks.Add(block);
			}

			if (this._state != State.CONNECTED) return;

			UnityEngine.Debug.Log("Calling deferred actions for " + this._dispatcher.clientId);
			foreach (FayeCallback cb in this._connectionCallbacks) cb();
			this._connectionCallbacks.Clear();

			if (this._connectRequest) return;
			this._connectRequest = true;

			UnityEngine.Debug.Log("Initiating connection for " + this._dispatcher.clientId);

			Message message = new Message();
			message["channel"]        = "/meta/connect";
			message["clientId"]       = this._dispatcher.clientId;
			message["connectionType"] = this._dispatcher.connectionType;

			// Whatever the reply, the next /meta/connect is scheduled advice.interval milliseconds
			// later.
			this.Send(message, delegate(JsonData _) {
				this.CycleConnection();
			});
		}

		public Publication Disconnect()
		{
			// Returns null unless connected. Pending response callbacks are dropped before the
			// disconnect is sent, and the publication resolves to 1 only when the server confirms.
			if (this._state != State.CONNECTED) return null;
			this._state = State.DISCONNECTED;
			this._responseCallbacks.Clear();

			UnityEngine.Debug.Log("Disconnecting " + this._dispatcher.clientId);
			Publication publication = new Publication();

			Message message = new Message();
			message["channel"]  = "/meta/disconnect";
			message["clientId"] = this._dispatcher.clientId;

			this.Send(message, delegate(JsonData response) {
				if ((bool)response["successful"]) {
					this._dispatcher.Close();
					publication.promise.Resolve(1);
				} else {
					publication.promise.Reject(new Exception());
				}
			});

			UnityEngine.Debug.Log("Clearing channel listeners for " + this._dispatcher.clientId);
			this._channels = new Channel.Set();

			return publication;
		}

		public List<Subscription> Subscribe(List<string> channels, Action<JsonData> callback = null, Action onSuccessfulCallback = null, bool force = false)
		{
			List<Subscription> subscriptions = new List<Subscription>();
			foreach (string channel in channels) {
				Subscription sp = this.Subscribe(channel, callback, onSuccessfulCallback, force);
				subscriptions.Add(sp);
			}
			return subscriptions;
		}
		/// <summary>
		/// If the channel already has a local subscription, the handler is attached at once with no
		/// server round trip and onSuccessfulCallback runs synchronously. Otherwise the request
		/// waits for a connected session, and a failed reply unsubscribes the channel locally and
		/// leaves subscribed false.
		/// </summary>
		public Subscription Subscribe(string channel, Action<JsonData> callback = null, Action onSuccessfulCallback = null, bool force = false)
		{
			Subscription subscription = new Subscription(channel, callback);

			if (this._channels.HasSubscription(channel) && !force) {
				this._channels.Subscribe(channel, subscription);
				UnityEngine.Debug.Log("subscribe successful: " + channel);

				subscription.subscribed = true;
				
				if (onSuccessfulCallback != null) {
					onSuccessfulCallback();
				}
				return subscription;
			}

			this.Connect(delegate {
				UnityEngine.Debug.Log("Client " + this._dispatcher.clientId + " attempting to subscribe to " + channel);
				if (!force) this._channels.Subscribe(channel, subscription);

				Message message = new Message();
				message["channel"]      = "/meta/subscribe";
				message["clientId"]     = this._dispatcher.clientId;
				message["subscription"] = channel;

				this.Send(message, delegate(JsonData response) {
					if (!(bool)response["successful"]) {
						UnityEngine.Debug.Log("subscribe fail: " + channel + ", error:" + response["error"]);
						this._channels.Unsubscribe(channel);
						subscription.subscribed = false;
						return;
					}

					UnityEngine.Debug.Log("subscribe successful: " + channel);
					subscription.subscribed = true;
					
					if (onSuccessfulCallback != null) {
						onSuccessfulCallback();
					}
				});
			});

			return subscription;
		}

		/// <summary>
		/// Removes the channel locally first and contacts the server only if it was subscribed;
		/// callback runs only on a successful reply.
		/// </summary>
		public void Unsubscribe(string channel, UnsubscriptionCallback callback)
		{
			UnityEngine.Debug.Log("unsubscribe: " + channel);
			bool subscribed = this._channels.Unsubscribe(channel);
			if (!subscribed) {
				Debug.LogWarning("Not subscribed channel: " + channel);
				return;
			}

			this.Connect(delegate {
				Message message = new Message();
				message["channel"]      = "/meta/unsubscribe";
				message["clientId"]     = this._dispatcher.clientId;
				message["subscription"] = channel;

				this.Send(message, delegate(JsonData response) {
					if (!(bool)response["successful"]) {
						UnityEngine.Debug.Log("unsubscribe fail: " + channel);
						return;
					}

					UnityEngine.Debug.Log("unsubscribe successful: " + channel);
					callback(response);
				});
			});
		}

		/// <summary>
		/// Nothing is sent until the session is connected; the publication resolves to 1 or is
		/// rejected once the server replies.
		/// </summary>
		public Publication Publish(string channel, Message data)
		{
			Publication publication = new Publication();

			this.Connect(delegate {
				Message message = new Message();
				message["channel"]  = channel;
				message["clientId"] = this._dispatcher.clientId;
				message["data"]     = data;

				this.Send(message, delegate(JsonData response) {
					if ((bool)response["successful"]) {
						publication.promise.Resolve(1);
					} else {
						UnityEngine.Debug.Log("publish fail: " + channel);
						publication.promise.Reject(new Exception());
					}
				});
			});

			return publication;
		}

		public void Send(Message message, SendCallback callback = null)
		{
			// A disposed client drops the message and its callback without error.
			if (this._dispatcher == null) return;

			String id = this.GenerateMessageId();
			message.id = id;

			if (callback != null) {
				this._responseCallbacks[id] = callback;
			}

			// The reply wait is 20% above the advised timeout: advice 0 gives 1.2 × retry, e.g. 6
			// s for a 5 s retry, and 10000 ms gives 12 s.
			float timeout = (this._advice.timeout == 0) ? 1.2f * this._dispatcher.retry : 1.2f * this._advice.timeout / 1000.0f;
			this._dispatcher.Send(message, timeout);
		}

		/// <summary>
		/// Processes queued replies on the calling thread until the queue is empty; unless this is
		/// called regularly, no callbacks, advice or channel deliveries happen.
		/// </summary>
		public void HandleMessage() {
			while (true) {
				JsonData json = this.notifier.Dequeue();
				if (json == null)
					break;
				
				ReceiveMessage(json);
			}
		}

		private void ReceiveMessage(JsonData json)
		{
			if (Util.IsDevelopmentBuild)
				UnityEngine.Debug.Log("ReceiveMessage: " + json.ToJson());

			SendCallback callback = null;
			string id = (json.Keys.Contains("id")) ? (string)json["id"] : string.Empty;

			// Only replies carrying "successful" consume a stored callback; other messages with
			// the same id leave it waiting.
			if (json.Keys.Contains("successful") && this._responseCallbacks.ContainsKey(id)) {
				callback = this._responseCallbacks[id];
				this._responseCallbacks.Remove(id);
			}

			// Advice is applied before delivery and before the callback, so the callback already
			// sees new timeouts or the reset state.
			if (json.Keys.Contains("advice")) {
				this.HandleAdvice(json["advice"]);
			}

			this.DeliverMessage(json);

			if (callback != null) {
				callback(json);
			}
		}

		/// <summary>
		/// HANDSHAKE advice outside DISCONNECTED drops the client id and sets UNCONNECTED, so the
		/// Connect scheduled by CycleConnection starts a new handshake.
		/// </summary>
		private void HandleAdvice(JsonData adviceJson)
		{
			this._advice.Update(adviceJson);
			this._dispatcher.timeout = this._advice.timeout / 1000.0f;
			
			if (this._advice.reconnect == Advice.Reconnect.HANDSHAKE && this._state != State.DISCONNECTED) {
				UnityEngine.Debug.Log("ReHandshake");
				this._state = State.UNCONNECTED;
				this._dispatcher.clientId = null;
				this.CycleConnection();
			}
		}

		private void DeliverMessage(JsonData json)
		{
			_channels.DistributeMessage(json);
		}

		private void CycleConnection()
		{
			if (this._connectRequest) {
				this._connectRequest = false;
				UnityEngine.Debug.Log("Closed connection for " + this._dispatcher.clientId);
			}

			UnityEngine.Debug.Log("Initiating cycle connection for " + this._dispatcher.clientId);
			// Any earlier scheduled Connect is cancelled, so only one is pending.
			if (this._cycleConnectionTimer != null) {
				this._cycleConnectionTimer.Dispose();
				this._cycleConnectionTimer = null;
			}

			this._cycleConnectionTimer = Timer.FromMilliseconds(this._advice.interval, delegate {
				this.Connect();
			});
		}

		/// <summary>
		/// Ids are the incremented counter formatted by Util.IntToN with base 36.
		/// </summary>
		private string GenerateMessageId() {
			this._messageId++;

			if (this._messageId >= Math.Pow(2, 32)) {
				this._messageId = 0;
			}

			return Util.IntToN(this._messageId, 36);
		}

		/// <summary>
		/// Receives "transport:up" and "transport:down" from the dispatcher; ignored when no
		/// listener is set.
		/// </summary>
		public void Trigger(string eventName) {
			if (this.onTrigger == null)
				return;
			this.onTrigger(eventName);
		}
	}
}
