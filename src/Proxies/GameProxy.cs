/*
 * Declares an empty proxy class that has only a default constructor.
 */
namespace Proxies
{
    public class GameProxy
    {
        public GameProxy()
        {
        }
    }
}
