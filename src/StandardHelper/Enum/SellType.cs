namespace StandardHelper.Enum
{
    public enum SellType
    {
        Normal,
        Open,
        Weight,
        Kit,
        Film,
        SN,

        // The catalogue spells the open-price sale this way.
        OPENVALUE = Open
    }
}
