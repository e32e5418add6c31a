/*
 * Tracks each outgoing message in an envelope keyed by its id, pairing it with a Scheduler and a
 * timeout timer, and hands it to the Transport. A reply with a matching id removes the envelope. A
 * timeout or transport failure closes the request's socket and resends after the scheduler's
 * interval, or at once when asked, until the scheduler stops allowing delivery. Every reply is
 * queued on the client's notifier, and each switch between replies arriving and failures raises
 * "transport:up" or "transport:down" on the client once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Shared;

namespace Faye
{
	public class Dispatcher
	{
		public const float  DEFAULT_RETRY       = 5.0f;
		
		public const int UP = 1;
		public const int DOWN = 2;

		public string       endpoint     { get { return this._transport.endpoint; } }
		public string       clientId;
		public float		timeout;
		public float		retry	     { get { return this._retry; } }
		public string       connectionType { get { return this._transport.connectionType(); } }
		public JsonData     connectionTypes { get { return JsonMapper.ToObject(Config.MANDATORY_CONNECTION_TYPES);}}

		private Client                                  _client;
		private Transport                               _transport;
		private float                                   _retry;
		private Dictionary<string,Envelope>             _envelopes;
		/// <summary>
		/// Starts at 0, then holds UP or DOWN; starting at 0 makes the first reply report
		/// transport:up.
		/// </summary>
		private int                                    _state;

		public Dispatcher(Client client, string endpoint)
		{
			this._client      = client;
			this._transport   = new Transport(this, endpoint);
			this._retry       = DEFAULT_RETRY;
			this._envelopes   = new Dictionary<string,Envelope>();

			this._state = 0;
		}

		public void Dispose()
		{
			foreach (Envelope env in this._envelopes.Values)
			{
				env.timer.Dispose();
			}
			this._envelopes.Clear();
			this._transport.Dispose();
			this._transport = null;
		}

		public void Close() {
			this._transport.Close();
		}
		
		public void SelectTransport(string transportTypes)
		{
			Transport.get(this, transportTypes, null, delegate(Transport transport) {
				UnityEngine.Debug.Log("Selected " + transport.connectionType() + " transport for " + transport.endpoint);
				if (transport == this._transport) return;
				if (this._transport != null) this._transport.Close();
				this._transport = transport;
			});
		}

		public void Send(Message message, float timeout)
		{
			String id = message.id;
			// A resend of the same id reuses its envelope and scheduler, so retry state carries
			// over.
			Envelope envelope = (this._envelopes.ContainsKey(id)) ? this._envelopes[id] : null;

			if (envelope == null)
			{
				Scheduler scheduler = new Scheduler(message, this._retry, timeout, -1, default(DateTime));
				envelope = new Envelope(message, scheduler);
				this._envelopes[id] = envelope;
			}

			this.SendEnvelope(envelope);
		}

		private void SendEnvelope(Envelope envelope)
		{
			if (this._transport == null) return;
			// Skips an envelope that already has a request in flight or a retry timer waiting, so
			// one message is never sent twice at once.
			if (envelope.request != null || envelope.timer != null) return;

			Message message = envelope.message;
			Scheduler scheduler = envelope.scheduler;

			if (!scheduler.IsDeliverable())
			{
				scheduler.Abort();
				this._envelopes.Remove(message.id);
				return;
			}

			// If no reply cancels this timer within scheduler.timeout seconds, the send is handled
			// as failed.
			envelope.timer = Timer.FromSeconds(scheduler.timeout, delegate {
				this.HandleError(message);
			});

			scheduler.Send();
			envelope.request = this._transport.Send(message);
		}

		public void HandleResponse(JsonData reply)
		{
			String id = (reply.Keys.Contains("id")) ? (string)reply["id"] : string.Empty;
			// The envelope is dropped for any reply with its id; the scheduler success and timer
			// cancel apply only when the reply carries "successful".
			Envelope envelope = (this._envelopes.ContainsKey(id)) ? this._envelopes[id] : null;

			if (envelope != null)
			{
				this._envelopes.Remove(id);
			}

			if (reply.Keys.Contains("successful") && envelope != null) {
				envelope.scheduler.Succeed();

				if (envelope.timer != null) {
					envelope.timer.Dispose();
					envelope.timer = null;
				}
			}

			this.Trigger(reply);

			if (this._state == UP) return;
			this._state = UP;
			this._client.Trigger("transport:up");
		}

		public void HandleError(Message message, bool immediate = false)
		{
			String id = message.id;
			Envelope envelope = (this._envelopes.ContainsKey(id)) ? this._envelopes[id] : null;

			// Nothing to retry unless the envelope still has a request outstanding.
			if (envelope == null) return;
			Promise<Transport.Request> request = envelope.request;
			if (request == null) return;

			request.Done(delegate(Transport.Request req) {
				req.Close();
			});

			Scheduler scheduler = envelope.scheduler;
			scheduler.Fail();

			envelope.timer.Dispose();
			envelope.timer   = null;
			envelope.request = null;

			// immediate is true when an open socket dropped, so the resend goes now; otherwise it
			// waits scheduler.interval seconds.
			if (immediate)
			{
				this.SendEnvelope(envelope);
			}
			else
			{
				envelope.timer = Timer.FromSeconds(scheduler.interval, delegate {
					envelope.timer = null;
					this.SendEnvelope(envelope);
				});
			}

			if (this._state == DOWN) return;
			this._state = DOWN;
			this._client.Trigger("transport:down");
		}

		private void Trigger(JsonData message)
		{
			this._client.notifier.Enqueue(message);
		}
	}
}
