/*
 * Then chains a callback returning a promise, Transform maps the value directly; Catch and Done
 * keep the promised type for further chaining.
 */
using System;

namespace Shared
{
	public interface IPromise<PromisedT>
	{
		IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> chain);

		IPromise<ConvertedT> Transform<ConvertedT>(Func<PromisedT, ConvertedT> transform);

		IPromise<PromisedT> Catch(Action<Exception> onError);

		IPromise<PromisedT> Done(Action<PromisedT> onCompleted);

		IPromise<PromisedT> Done(Action onCompleted);
	}
}
