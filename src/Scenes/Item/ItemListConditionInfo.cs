/*
 * Holds three filter flags that all start true. Indexes 0, 1 and 2 back the rock, scissors and
 * paper properties.
 */
namespace Scenes.Item
{
    public class ItemListConditionInfo
    {
        public System.Collections.Generic.List<bool> attrTypes = new System.Collections.Generic.List<bool> { true, true, true };

        public bool attrTypeRock { get { return attrTypes[0]; } }
        public bool attrTypeScissors { get { return attrTypes[1]; } }
        public bool attrTypePaper { get { return attrTypes[2]; } }
    }
}
