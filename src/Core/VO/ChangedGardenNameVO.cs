/*
 * Response payload that carries a garden's new name.
 */
namespace Core.VO
{
    [System.Serializable]
    public class ChangedGardenNameVO : BaseVO
    {
        public string new_name;
    }
}
