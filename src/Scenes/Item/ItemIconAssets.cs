/*
 * Holds sprite lists for item cells and returns one by index. The attribute icon is chosen by the
 * attribute value, and the frame, background and star by rarity number. An index outside a list
 * throws, so each list needs an entry for every value passed in. A null star entry returns null.
 */
using Core;
using UnityEngine;

namespace Scenes.Item
{
    /// <summary>
    /// バトル、合成のアイテム選択で使用するアイコンアセット
    /// </summary>
    public class ItemIconAssets : BaseScript
    {
        [SerializeField] private System.Collections.Generic.List<Sprite> attrIcons;
        [SerializeField] private System.Collections.Generic.List<Sprite> frameIcons;
        [SerializeField] private System.Collections.Generic.List<Sprite> bgs;
        // Nullの時は星が無い
        [SerializeField] private System.Collections.Generic.List<Sprite> stars;


        public Sprite GetAttrIcon(AttrType attrType)
        {
            return attrIcons[(int)attrType];
        }

        public Sprite GetFrameIcon(int rarityType)
        {
            return frameIcons[rarityType];
        }

        public Sprite GetBg(int rarityType)
        {
            return bgs[rarityType];
        }
        
        public Sprite GetStar(int rarityType)
        {
            if(stars[rarityType] != null)
                return stars[rarityType];
            else
                return null;
        }
    }
}
