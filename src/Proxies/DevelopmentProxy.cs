using System.Collections;
using System.Collections.Generic;

using Shared;

using Core;
using Core.VO;

namespace Proxies
{
    /// <summary>
    /// 開発用のAPIを処理します
    /// </summary>
    public class DevelopmentProxy : BaseProxy
    {
        public DevelopmentProxy()
        {
        }

        /// <summary>
        /// [GET] ユーザIDを指定してログイン. Coroutine; like UserProxy.Login it keeps the assets
        /// version and only rejects the promise, never resolves it.
        /// </summary>
        public IEnumerator DummyLogin(int userId, SPromise promise)
        {
            var args = new Dictionary<string, string>();
            args.Add("user_id", userId.ToString());
            yield return loader.GetJson<UserLoginResVO>("/api/development/dummy_login", args
                , vo => {
                    ServerConfig.Instance.SetAssetsVersion(vo.assets_version);
                }
                , promise.Reject
            );
        }
    }
}
