/*
 * Pairs a message with its scheduler. request and timer stay null after construction until they
 * are assigned.
 */
using System;
using Shared;

namespace Faye {
	public class Envelope {
		public Message message;
		public Scheduler scheduler;
		public Promise<Transport.Request> request;
		public IDisposable timer;

		public Envelope( Message message, Scheduler scheduler ) {
			this.message = message;
			this.scheduler = scheduler;
		}
	}
}
