namespace Common.Enum
{
    /// <summary>How a shop scale talks to the till.</summary>
    public enum TypeOperation
    {
        None
    }
}
