/*
 * Carries Bayeux messages over one WebSocketClient that the first send opens. Messages sent before
 * the socket opens wait as callbacks and go out when it opens; each message also stays in a
 * pending list until a reply with its id and a "successful" field arrives. Incoming frames must be
 * JSON arrays, and every reply in them goes to Dispatcher.HandleResponse. When the socket closes
 * or errors, still-pending messages go back to Dispatcher.HandleError for retry if a socket has
 * ever opened, and an "[]" ping repeats while a socket is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using LitJson;
using Shared;
using UnityEngine;

namespace Faye
{
	public class Transport
	{	
		/// <summary>
		/// Records the socket a message went out on so Dispatcher.HandleError can close that
		/// connection; Close does nothing if the message was never written.
		/// </summary>
		public class Request
		{
			WebSocketClient _socket;
			public Request() {
			}

			public void Close() {
				if (this._socket == null)
					return;
				this._socket.Close();
			}

			public void Succeed(WebSocketClient socket)
			{
				this._socket = socket;
			}
		}

		

		private enum State
		{
			UNDEFINED = -1,
			UNCONNECTED = 1,
			CONNECTING,
			CONNECTED
		}

		private string _endpoint;
		private Dispatcher _dispatcher;
		private State _state;
		private bool _everConnected;
		WebSocketClient _socket;
		List<Action> _sendCallbacks;
		List<Message> _pending;
		IDisposable _ping_timer;

		public Transport(Dispatcher dispatcher, string endpoint)
		{
			this._dispatcher    = dispatcher;
			this._endpoint      = endpoint;
			this._state         = State.UNDEFINED;
			this._sendCallbacks = new List<Action>();
		}

		public static void get(Dispatcher dispatcher, string allowed, string disabled, Action<Transport> callback) {
			string endpoint = dispatcher.endpoint;
			
			if (endpoint.IndexOf("http") != 0) return;

			string url = Regex.Replace(endpoint, "^http", "ws");
			Transport transport = new Transport(dispatcher, url);
			
			callback(transport);
		}

		public string endpoint
		{
			get { return this._endpoint; }
		}

		public bool EverConnected { get { return this._everConnected; }}

		public void Dispose()
		{
			if (this._socket != null) {
				this._socket.Dispose();
				this._socket = null;
			}

			if (this._ping_timer != null) {
				this._ping_timer.Dispose();
				this._ping_timer = null;
			}
			
			this._sendCallbacks.Clear();
			this._state      = State.UNDEFINED;
			this._dispatcher = null;
		}

		public string connectionType()
		{
			return "websocket";
		}

		public void Close() {
			if (this._socket == null)
				return;
			this._socket.Close();
		}

		public Promise<Request> Send(Message message)
		{
			UnityEngine.Debug.Log("send: " + message.ToJson());

			Promise<Request> promise = new Promise<Request>();
			Request request = this._Request(message);

			// The promise is already resolved on return, even when the message is only queued
			// until the socket opens.
			promise.Resolve(request);

			return promise;
		}

		private Request _Request(Message message)
		{
			// Each message is tracked until a successful reply with its id arrives or the socket
			// drops.
			this._pending = this._pending ?? new List<Message>();
			this._pending.Add(message);

			Request request = new Request();

			Action  onSend = delegate {
				if (this._socket == null) return;

				this._socket.Send(message.ToJson());
				request.Succeed(this._socket);
			};

			if (_state == State.CONNECTED)
			{
				onSend();
			}
			else {
				this._sendCallbacks.Add(onSend);
			}

			// Called on every send; it does nothing unless the transport is unconnected.
			this.Connect();
			return request;
		}

		private void Connect()
		{
			// UNDEFINED counts as UNCONNECTED, so the first send opens the socket.
			if (this._state == State.UNDEFINED)
				this._state = State.UNCONNECTED;
			
			if (this._state != State.UNCONNECTED) return;
			this._state = State.CONNECTING;

			// The GameObject name is fixed, so every transport shares one component, with its url
			// reset here.
			this._socket = WebSocketClient.Create(this._endpoint, "FayeWebSocketClient");
			// All library log lines go to Unity's error log.
			this._socket.Log.Output = delegate (WebSocketSharp.LogData _, string data) {
				Debug.LogError(data.ToString());
			};
			// The socket raises its events on its own thread; each one is handed to the main thread
			// (Timer runs its callbacks from Update), where sends and the dispatcher also run.
			this._socket.OnOpen += delegate (object sender, EventArgs e) { Timer.FromSeconds(0, delegate {
				this._state = State.CONNECTED;
				this._everConnected = true;
				this.Ping();
				foreach (Action callback in this._sendCallbacks) callback();
			}); };
			this._socket.OnMessage += delegate (object sender, DataEventArgs e) { Timer.FromSeconds(0, delegate {
				string data = e.Data;
				
				JsonData json = JsonMapper.ToObject(data);
				if (json.IsArray)
				{
					for (int i = 0 ; i < json.Count ; i++)
					{
						JsonData response = json[i];
						// Only replies with "successful" clear a pending message, but every reply
						// in the array still reaches the dispatcher.
						if (!response.Keys.Contains("successful")) continue;

						string id = (response.Keys.Contains("id")) ? (string)response["id"] : null;
						Message pending = this._pending.Find(delegate (Message m) {
							return m.id == id;
						});

						if (pending == null) continue;
						this._pending.Remove(pending);
					}

					this.Receive(json);
				}
				else {
					Debug.Log("[WebSocekt:OnMessage] received data is not array ");
				}

				
			}); };

			// Close and error can both fire for one socket; this flag makes the cleanup run once
			// per socket.
			bool closed = false;

			Action onCloseAndErrorCallbak = delegate {
				if (closed)	return;
				closed = true;

				// Read before the state is reset, because it decides whether the dispatcher
				// resends immediately.
				bool wasConnected = (this._state == State.CONNECTED);
				this._socket  = null;
				this._state   = State.UNCONNECTED;
				if (this._ping_timer != null) {
					this._ping_timer.Dispose();
					this._ping_timer = null;
				}

				List<Message> pending = this._pending ?? new List<Message>();
				this._pending = null;

				// Pending messages are retried only if a socket ever opened; a first connection
				// that fails drops its queued sends and logs.
				if (wasConnected || this._everConnected) {
					this._sendCallbacks.Clear();
					this.HandleError(pending, wasConnected);
				}
				else {
					this._sendCallbacks.Clear();
					Debug.Log("WebSocket Closed.");
				}
			};

			this._socket.OnClose += delegate (object sender, CloseEventArgs e) { 
				Timer.FromSeconds(0, onCloseAndErrorCallbak);
			};
			this._socket.OnError += delegate (object sender, MessageEventArgs e) { 
				Timer.FromSeconds(0, onCloseAndErrorCallbak);
			};

			this._socket.ConnectAsync();
		}

		private void Receive(JsonData replies)
		{
			if (replies == null) return;

			for (int i = 0, n = replies.Count; i < n; i++) {
				JsonData reply = replies[i];
				this._dispatcher.HandleResponse(reply);
			}
		}

		private void HandleError(List<Message> messages, bool immediate = false)
		{
			foreach (Message message in messages)
			{
				this._dispatcher.HandleError(message, immediate);
			}
		}

		private void Ping() {
			if (this._socket == null) return;

			this._socket.Send("[]");

			// Repeats every half of the dispatcher timeout, e.g. 15 s for a 30 s timeout, until
			// the socket is gone or the timer is disposed.
			this._ping_timer = Timer.FromSeconds(this._dispatcher.timeout / 2.0f, delegate {
				this.Ping();
			});
		}
	}
}
