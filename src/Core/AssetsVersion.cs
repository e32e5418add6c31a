/*
 * Persists the assets version string through SavableSingleton; it is empty until something sets
 * it.
 */
using Core;

namespace Core
{
    public class AssetsVersion : SavableSingleton<AssetsVersion>
    {
        public string assetsVersion = string.Empty;
    }
}
