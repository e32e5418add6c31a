/*
 * Two GET wrappers for login bonuses: one lists them and the other calls the receive endpoint;
 * both return the loader's promise unchanged.
 */
using UnityEngine;
using Core;
using Shared;
using Core.VO;
using AssetBundles;


namespace Proxies
{
    public class LoginBonusProxy : BaseProxy
    {
        public LoginBonusProxy()
        {
        }

        public Promise<LoginBonusResVO> LoginBonuses()
        {
            return loader.GetJsonPromise<LoginBonusResVO>("/api/login_bonuses.json", null, true);
        }

        public Promise<LoginBonusReceiveResVO> Receive()
        {
            // Receiving is done with a GET request, not a POST.
            return loader.GetJsonPromise<LoginBonusReceiveResVO>("/api/login_bonuses/receive.json", null, true);
        }
    }
}
