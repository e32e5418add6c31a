/*
 * Response payloads that give the id of a removed garden object or a removed garden unit.
 */
namespace Core.VO
{
    [System.Serializable]
    public class RemovedGardenObjectVO : BaseVO
    {
        public int removed_object_id;
    }

    [System.Serializable]
    public class RemovedGardenUnitVO : BaseVO
    {
        public int removed_unit_id;
    }
}
