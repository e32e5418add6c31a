using System;

namespace Faye
{
	/// <summary>
	/// Delivery attempts of one message: interval is the wait before a retry and timeout the wait
	/// for a reply, both in seconds. attempts below 0 means no limit, a default deadline none.
	/// </summary>
	public class Scheduler
	{
		private float _interval;
		private float _timeout;
		private int _attempts;
		private DateTime _deadline;
		private int _sent;

		public Scheduler(Message message, float interval, float timeout, int attempts, DateTime deadline)
		{
			this._interval = interval;
			this._timeout  = timeout;
			this._attempts = attempts;
			this._deadline = deadline;
			this._sent     = 0;
		}

		public float interval { get { return this._interval; } }
		public float timeout  { get { return this._timeout; } }

		public bool IsDeliverable()
		{
			if (this._attempts >= 0 && this._sent >= this._attempts) return false;
			if (this._deadline != default(DateTime) && DateTime.Now > this._deadline) return false;
			return true;
		}

		public void Send()
		{
			this._sent++;
		}

		public void Succeed()
		{
		}

		public void Fail()
		{
		}

		public void Abort()
		{
		}
	}
}
