/*
 * An item instance: the master fields plus id, count, value and required count. Type checks sort
 * ItemType values into consumable, material, experience and evolve groups, and ToReward copies the
 * item into a RewardVO.
 */
namespace Core.VO
{
    [System.Serializable]
    public class ItemVO : ItemMasterVO
    {
        public int id;
        //個数
        public int num;
        //Expの場合は経験値、Gemの場合は個数、その他は0
        public int value;
        //合成の素材のみ必要数を持つ
        public int required_num;

        /// <summary>
        /// The unit experience types are both consumables and experience items, so IsConsumeType
        /// and IsExpType overlap; any type not listed here returns false.
        /// </summary>
        public bool IsConsumeType()
        {
            switch (item_type)
            {
                case ItemType.UnitExp:
                case ItemType.UnitExpRock:
                case ItemType.UnitExpScissors:
                case ItemType.UnitExpPaper:
                case ItemType.Ap:
                case ItemType.Rp:
                case ItemType.WeaponEnhance:
                case ItemType.WeaponEnhanceGuard:
                case ItemType.DungeonSkipTicket:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// ItemType.None also counts as a material here.
        /// </summary>
        public bool IsMaterialType()
        {
            switch (item_type)
            {
                case ItemType.Evolve:
                case ItemType.UnitPiece:
                case ItemType.None:
                case ItemType.EventItem:
                    return true;
            }

            return false;
        }

        public bool IsExpType()
        {
            switch (item_type)
            {
                case ItemType.UnitExp:
                case ItemType.UnitExpRock:
                case ItemType.UnitExpScissors:
                case ItemType.UnitExpPaper:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Evolve and UnitPiece are also material types, so this check is a subset of
        /// IsMaterialType.
        /// </summary>
        public bool IsEvolveType()
        {
            return item_type == ItemType.Evolve || item_type == ItemType.UnitPiece;
        }

        /// <summary>
        /// rarity_type is cast straight to RarityType, so the int values must line up with the
        /// enum; value and required_num are not copied over.
        /// </summary>
        public RewardVO ToReward()
        {
            var reward = new RewardVO();
            reward.content_type = RewardType.Item;
            reward.code = code;
            reward.num = num;
            reward.graphic_code = graphic_code;
            reward.name = name;
            reward.rarity_type = (RarityType)rarity_type;
            return reward;
        }
    }
}
