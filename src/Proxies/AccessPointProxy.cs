using System.Collections;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;

namespace Proxies
{
    public class AccessPointProxy : BaseProxy
    {
        public AccessPointProxy()
        {
        }

        /// <summary>
        /// [GET] エントリーポイント取得
        /// Asks the access point with the client's version and build, then keeps its hosts, assets
        /// version, environment, status and message in ServerConfig. Its reply is read with the
        /// default key, since the assets version is not known yet.
        /// </summary>
        public IEnumerator SetHost(string apUrl, string version, string buildNumber, SPromise promise)
        {
            // The hosts and status are picked from scratch: AppLoader puts the API host before every
            // path, and the access point's URL is absolute; a failed request leaves the status at Error.
            ServerConfig.Instance.Reset();
            ServerConfig.Instance.SetApStatus(AccessPointVO.ApStatus.Error);
            var args = new Dictionary<string, string>
            {
                { "version", version },
                { "build", buildNumber }
            };
            yield return loader.GetJson<AccessPointVO>(apUrl, args, vo =>
            {
                var config = ServerConfig.Instance;
                config.SetApiHost(vo.api_host);
                config.SetSiteHost(vo.site_host);
                config.SetAssetHost(vo.asset_host);
                config.SetAssetsVersion(vo.assets_version);
                config.SetEnvironment(vo.environment);
                config.SetApStatus(vo.status);
                config.SetApMessage(vo.message);
            }, promise.Reject, false);
        }
    }
}
