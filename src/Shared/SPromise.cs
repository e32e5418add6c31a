/*
 * Adds an int-valued promise with a chaining Then. The next SPromise is made only after this one
 * resolves, and a failure at any step reaches the promise that Then returns.
 */
using System;
using UnityEngine;

namespace Shared
{
  public class SPromise : Promise<int>
  {
    public SPromise() : base()
    {
    }

    // Shared用結果格納クラスへのverの変更

    public SPromise Then(Func<SPromise> chain)
    {
      // Returned at once; it settles later with the chained promise's value or with the first
      // error.
      SPromise resultPromise = new SPromise();
      // 一連の実行についてエラー発生用のコールバックを設定
      this.Catch(resultPromise.Reject);

      this.Done((v) =>
      {
        try
        {
          // The value this promise resolved with is not passed on; chain only starts the next
          // step.
          SPromise chainedPromise = chain();

          // 同様にエラー発生用のコールバックを設定
          chainedPromise.Catch(resultPromise.Reject);
          chainedPromise.Done(chainedValue =>
          {
            resultPromise.Resolve(chainedValue);
          });
        }
        catch (Exception e)
        {
          // 何かしら例外が発生したら、最初の登録のPromiseにエラーを伝搬する
          resultPromise.Reject(e);
        }
      });

      return resultPromise;
    }
		
    /// <summary>
    /// For promises that only signal completion, it resolves with 0.
    /// </summary>
    public void Resolve()
    {
      Resolve(0);
    }
  }
}
