/*
 * Master data for one item kind: name, rarity, attribute, type, holding cap and description.
 * icon_path maps graphic_code to an icon asset, so "potion" gives Assets/ServerAssets/ then the
 * item_icon folder, then potion.png.
 */
namespace Core.VO
{
    [System.Serializable]
    public class ItemMasterVO
    {
        public int code;
        public string name;
        //レアリティ
        public int rarity_type;
        public AttrType attribute_type;
        //タイプ
        public ItemType item_type;
        public string graphic_code;
        //最大所持数
        public int max_num;
        //説明
        public string description;
        public bool is_dungeon_item;

        public string icon_path => IconPath(this.graphic_code);

        public static string IconPath(string graphicCode)
        {
            return $"Assets/ServerAssets/{AssetBundles.Paths.item_icon}/{graphicCode}.png";
        }
    }
}
