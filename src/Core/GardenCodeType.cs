namespace Core
{
    /// <summary>
    /// Values are the garden_code of the red, blue and green rooms.
    /// </summary>
    public enum GardenCodeType
    {
        Red     = 3,
        Blue    = 4,
        Green   = 5,
    }
}
