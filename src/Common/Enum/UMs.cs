namespace Common.Enum
{
    /// <summary>Unit of measure of an item.</summary>
    public enum UMs
    {
        [UMsDescriptor(false)]
        PZ,
        [UMsDescriptor(true)]
        KG
    }
}
