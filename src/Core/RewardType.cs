namespace Core
{
    /// <summary>
    /// Sent to the server as its number (present_type); None means no reward, or all types.
    /// </summary>
    public enum RewardType
    {
        None,
        Item,
        Weapon,
        Unit,
        Avatar,
        GardenObject,
        GardenBackground,
        GardenWall,
        GardenFloor,
        Title,
        Stamp,
        GardenAvatar,
        PackItem,
        Bronze,
        Silver,
        Gold,
        ChargePoint,
        QuestClearRewardGem,
        Armor,
        Accessory,
    }
}
