/*
 * The state field moves once from Pending to Resolved or Rejected. Handlers queued while pending
 * run when it settles, and both lists are then emptied. Then and Transform each make a new promise
 * that follows this one: a rejection passes on unchanged, and a value passes through the given
 * function.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
  /// <summary>
  /// A promise settled once by Resolve or Reject. Callbacks added after it is settled run at once.
  /// </summary>
  public class Promise<PromisedT> : IPromise<PromisedT>, IPendingPromise<PromisedT>
  {
    private readonly List<Action<PromisedT>> resolveHandlers = new List<Action<PromisedT>>();
    private readonly List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();
    private PromisedT resolveValue;
    private Exception rejectionException;

    private PromiseState state = PromiseState.Pending;

    public bool isRejected
    {
      get { return state == PromiseState.Rejected; }
    }

    public void Resolve(PromisedT value)
    {
      if (state != PromiseState.Pending)
      {
        return;
      }
      resolveValue = value;
      // State is set before the handlers run, so a handler that calls Done sees it run at once,
      // and a second Resolve or Reject is ignored.
      state = PromiseState.Resolved;
      foreach (var handler in resolveHandlers.ToArray())
      {
        handler(value);
      }
      resolveHandlers.Clear();
      rejectHandlers.Clear();
    }

    public void Reject(Exception ex)
    {
      if (state != PromiseState.Pending)
      {
        return;
      }
      rejectionException = ex;
      state = PromiseState.Rejected;
      foreach (var handler in rejectHandlers.ToArray())
      {
        handler(ex);
      }
      // Handlers of the outcome that did not happen are dropped as well, since they can no longer
      // run.
      resolveHandlers.Clear();
      rejectHandlers.Clear();
    }

    public IPromise<PromisedT> Catch(Action<Exception> onError)
    {
      if (state == PromiseState.Rejected)
      {
        onError(rejectionException);
      }
      else if (state == PromiseState.Pending)
      {
        rejectHandlers.Add(onError);
      }
      return this;
    }

    public IPromise<PromisedT> Done(Action<PromisedT> onCompleted)
    {
      if (state == PromiseState.Resolved)
      {
        onCompleted(resolveValue);
      }
      else if (state == PromiseState.Pending)
      {
        resolveHandlers.Add(onCompleted);
      }
      return this;
    }

    public IPromise<PromisedT> Done(Action onCompleted)
    {
      return Done(value => onCompleted());
    }

    public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> chain)
    {
      var result = new Promise<ConvertedT>();
      Catch(result.Reject);
      Done(value =>
      {
        try
        {
          // The chained promise's outcome settles result. An exception thrown by chain itself,
          // before any promise exists, is caught below and rejects result instead.
          chain(value).Catch(result.Reject).Done(result.Resolve);
        }
        catch (Exception e)
        {
          result.Reject(e);
        }
      });
      return result;
    }

    public IPromise<ConvertedT> Transform<ConvertedT>(Func<PromisedT, ConvertedT> transform)
    {
      var result = new Promise<ConvertedT>();
      // A rejection skips transform and reaches result with the same exception.
      Catch(result.Reject);
      Done(value =>
      {
        try
        {
          result.Resolve(transform(value));
        }
        catch (Exception e)
        {
          result.Reject(e);
        }
      });
      return result;
    }
  }
}
