/*
 * Persists a single uuid string across launches; it is empty until something assigns it and calls
 * Save.
 */
using Core;

namespace Core
{
    public class Uuid : SavableSingleton<Uuid>
    {
        public string uuid = string.Empty;
    }
}
