namespace Common.Enum
{
    /// <summary>Maker of a shop scale.</summary>
    public enum BalanceBrand
    {
        None
    }
}
