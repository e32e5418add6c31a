/*
 * A lock-guarded queue that carries replies from the dispatcher to Client.HandleMessage. Dequeue
 * returns null when empty; after Close new messages are discarded while queued ones can still be
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Faye
{
	public class Notifier : IDisposable
	{
		/// <summary>
		/// volatile so a Close on one thread is seen by Enqueue on another.
		/// </summary>
		private volatile bool                  _enabled;
		private Queue<JsonData>                _queue;
		private object                         _sync;

		public Notifier()
		{
			this._enabled = true;
			this._queue   = new Queue<JsonData>();
			this._sync    = ((ICollection)_queue).SyncRoot;
		}
		
		public int Count { get {
			lock (_sync) return _queue.Count;
		}}

		public void Enqueue(JsonData message)
		{
			lock (_sync) {
				if (this._enabled) this._queue.Enqueue(message);
			}
		}

		public JsonData Dequeue() {
			lock (_sync) {
				return (_queue.Count > 0) ? _queue.Dequeue() : null;
			}
		}

		public void Clear()
		{
			lock (_sync) this._queue.Clear();
		}

		public void Close()
		{
			this._enabled = false;
		}

		void IDisposable.Dispose()
		{
			this.Close();
		}
	}
}
