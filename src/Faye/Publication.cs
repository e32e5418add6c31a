/*
 * Wraps an Int32 promise the client resolves with 1 on success or rejects; Done attaches callbacks
 * to it.
 */
using System;
using Shared;

namespace Faye
{
	public class Publication
	{
		public Promise<Int32> promise;

		public Publication()
		{
			promise = new Promise<Int32>();
		}

		public IPromise<Int32> Done(Action callback)
		{
			return this.promise.Done(callback);
		}
		public IPromise<Int32> Done(Action<Int32> callback)
		{
			return this.promise.Done(callback);
		}
	}
}
