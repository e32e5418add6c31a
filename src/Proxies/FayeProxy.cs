/*
 * Owns one Faye client connection: Init creates it for a URL, each Update call pumps its pending
 * messages, and Dispose disconnects it and clears the reference.
 */
using Core;
using Faye;

namespace Proxies
{
    public class FayeProxy : BaseScript
    {
        public Faye.Client client;

        public FayeProxy()
        {
        }

        public void Init(string faye_url)
        {
            // A second Init keeps the existing client and ignores the new URL until Dispose has
            // cleared it.
            if (client == null)
            {
                client = new Faye.Client(faye_url, null);
            }
        }

        public override void Dispose()
        {
            // Fayeを閉じる

            if (client != null)
            {
                client.Disconnect();
                client = null;
            }
        }

        protected override void Update()
        {
            if (client == null)
                return;
            client.HandleMessage();
        }
    }
}
