/*
 * Thread-safe string queue. Every access locks the queue's SyncRoot, and Close stops later Enqueue
 * calls from adding anything while messages already queued can still be drained.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Core.Battle.Message {
	public class MessagePool : IDisposable {
		private volatile bool _enabled;
		private Queue<string> _queue;
		private object _sync;

		public MessagePool() {
			_enabled = true;
			_queue = new Queue<string>();
			_sync = ( (ICollection)_queue ).SyncRoot;
		}

		public int Count {
			get {
				lock( _sync ) {
					return _queue.Count;
				}
			}
		}

		public void Enqueue( string message ) {
			lock( _sync ) {
				if( _enabled ) {
					_queue.Enqueue( message );
				}
			}
		}
			
		/// <summary>
		/// Returns null instead of throwing when the queue is empty.
		/// </summary>
		public string Dequeue() {
			lock( _sync ) {
				return _queue.Count > 0 ? _queue.Dequeue() : null;
			}
		}

		public void Clear() {
			lock( _sync ) {
				_queue.Clear();
			}
		}
			
		/// <summary>
		/// Does not clear the queue. After this call Enqueue silently drops messages, but Dequeue
		/// and Clear still work.
		/// </summary>
		public void Close() {
			_enabled = false;
		}

		/// <summary>
		/// This is an explicit implementation, so Dispose can only be called through IDisposable,
		/// such as in a using block.
		/// </summary>
		void IDisposable.Dispose() {
			Close();
		}
	}
}
