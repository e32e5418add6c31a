using Core;
using Shared;

namespace Proxies
{
    /// <summary>
    /// Base of the API proxies: the loader that sends their requests, and the parameter JSON that
    /// a POST with no arguments sends.
    /// </summary>
    public class BaseProxy
    {
        public static string paramJson
        {
            get { return new BaseParam().json; }
        }

        protected AppLoader loader
        {
            get { return App.loader; }
        }
    }
}
