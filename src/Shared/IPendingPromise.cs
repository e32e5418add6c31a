/*
 * Settles a promise from the producer side: Resolve with a value, or Reject with an exception.
 */
using System;

namespace Shared
{
	public interface IPendingPromise<PromisedT>
	{
		void Resolve(PromisedT value);

		void Reject(Exception ex);
	}
}
