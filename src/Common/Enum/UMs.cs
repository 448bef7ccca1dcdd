namespace Common.Enum
{
    /// <summary>Unit of measure of an item.</summary>
    public enum UMs
    {
        PZ,
        KG
    }
}
